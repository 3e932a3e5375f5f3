/*
 * Output kinds; None is -1 and hidden from property grids, and the rest count up from 0.
 */
using System.ComponentModel;

namespace ProgramRelayFBD
{
	public enum TypeOutputEnum
	{
		[Browsable(false)]
		None = -1,

		[MyDescription("String255")]
		Discret,

		[MyDescription("String314")]
		AnalogueVoltage,

		[MyDescription("String315")]
		AnalogueCurrent
	}
}
