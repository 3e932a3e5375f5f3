using System;
using System.Runtime.Serialization;
using Nevron.Diagram;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Document of an FBD scheme (the project's or a macro's): its layers of elements and
	/// connectors and the variables that belong to it.
	/// </summary>
	[Serializable]
	public partial class DrawingDocument : NDrawingDocument
	{
		public DrawingDocument()
		{
		}

		protected DrawingDocument(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
