using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.Macroes
{
	/// <summary>
	/// Document of a macro: a scheme of its own, with its inputs and outputs, that the project uses
	/// as one block.
	/// </summary>
	[Serializable]
	public partial class Macro : DrawingDocument
	{
		public Macro()
		{
		}

		protected Macro(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
