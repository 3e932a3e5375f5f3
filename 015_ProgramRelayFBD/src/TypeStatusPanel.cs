/*
 * Status panel kinds, whose values run from 0 to 10 in declaration order.
 */
namespace ProgramRelayFBD
{
	public enum TypeStatusPanel
	{
		Ram,
		Rom,
		Retain,
		Stack,
		Variable,
		FunctionalBlock,
		SystemRetain,
		SystemRam,
		VisualizationRam,
		VisualizationRom,
		VisualizationResourcesRom
	}
}
