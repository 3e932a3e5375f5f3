using StParser.Types;

namespace Jalmenex.STEditor.ApplicationLayer.Simulation
{
	/// <summary>
	/// A variable of a simulated function block instance; unlike a function's, it may hold an
	/// instance of another block.
	/// </summary>
	public sealed class SimulatedFbVariableData
	{
		public SimulatedFbVariableData(string uniqueAttribute, string name, StType type, byte[] value)
		{
			UniqueAttribute = uniqueAttribute;
			Name = name;
			Type = type;
			Value = value;
		}

		public string UniqueAttribute { get; }
		public string Name { get; }
		public StType Type { get; }
		public byte[] Value { get; }
	}
}
