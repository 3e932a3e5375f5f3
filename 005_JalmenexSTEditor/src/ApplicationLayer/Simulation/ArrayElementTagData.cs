using StParser.Types;

namespace Jalmenex.STEditor.ApplicationLayer.Simulation
{
	/// <summary>
	/// An array element written in the code, such as "a[2]", whose value the editor shows beside
	/// it.
	/// </summary>
	public sealed class ArrayElementTagData
	{
		public ArrayElementTagData(string uniqueAttribute, StType elementType, byte[] value)
		{
			UniqueAttribute = uniqueAttribute;
			ElementType = elementType;
			Value = value;
		}

		public string UniqueAttribute { get; }
		public StType ElementType { get; }
		public byte[] Value { get; }
	}
}
