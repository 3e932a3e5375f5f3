/*
 * Flag set of visible status panels; each flag equals 1 shifted left by the matching
 * TypeStatusPanel value, so Stack at 3 gives 8.
 */
using System;

namespace ProgramRelayFBD
{
	[Flags]
	public enum VisibledStatusPanel
	{
		None = 0,
		Ram = 1,
		Rom = 2,
		Retain = 4,
		Stack = 8,
		Variable = 16,
		FunctionalBlock = 32,
		SystemRetain = 64,
		SystemRam = 128,
		VisualizationRam = 256,
		VisualizationRom = 512,
		VisualizationResourcesRom = 1024,
		All = 4095
	}
}
