using StParser.Types;

namespace Jalmenex.STEditor.ApplicationLayer.Simulation
{
	/// <summary>
	/// A variable of a simulated function block instance; unlike a function's, it may hold an
	/// instance of another block.
	/// </summary>
	public sealed class SimulatedFbVariableData : SimulatedVariableData
	{
		public SimulatedFbVariableData(string uniqueAttribute, string name, StType type, byte[] value)
			: base(uniqueAttribute, name, type, value)
		{
		}
	}
}
