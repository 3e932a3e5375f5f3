using StParser.Types;

namespace Jalmenex.STEditor.ApplicationLayer.Simulation
{
	/// <summary>
	/// A simulated variable with its value as raw bytes; an array's elements follow one another.
	/// </summary>
	public abstract class SimulatedVariableData
	{
		protected SimulatedVariableData(string uniqueAttribute, string name, StType type, byte[] value)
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
