using StParser.Types;

namespace Jalmenex.STEditor.ApplicationLayer.Simulation
{
	/// <summary>
	/// A variable of a simulated function.
	/// </summary>
	public sealed class SimulatedFunctionVariableData : SimulatedVariableData
	{
		public SimulatedFunctionVariableData(string uniqueAttribute, string name, StType type, byte[] value)
			: base(uniqueAttribute, name, type, value)
		{
		}
	}
}
