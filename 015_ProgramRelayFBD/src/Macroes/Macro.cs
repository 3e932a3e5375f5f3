using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram;

namespace ProgramRelayFBD.Macroes
{
	/// <summary>
	/// Document of a macro: a scheme of its own, with its inputs and outputs, that the project uses
	/// as one block. IdLastUpdating changes with every change, so the blocks built from an older
	/// state of the macro can be told apart.
	/// </summary>
	[Serializable]
	public partial class Macro : DrawingDocument
	{
		public Macro()
		{
			IdLastUpdating = Guid.NewGuid();
		}

		public Macro(DeviceDescription description)
			: base(description)
		{
			IdLastUpdating = Guid.NewGuid();
		}

		protected Macro(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			IdLastUpdating = Guid.NewGuid();
		}

		public Guid IdLastUpdating { get; private set; }

		/// <summary>
		/// Password that a project using the macro asks for; null or empty when there is none.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Marks the macro as changed: it is modified and gets a new IdLastUpdating.
		/// </summary>
		public void SetModifiedDocument()
		{
			IsModified = true;
			IdLastUpdating = Guid.NewGuid();
		}

		public IEnumerable<NDiagramElement> GetActiveLayerNodes()
		{
			return ActiveLayer.Nodes.OfType<NDiagramElement>().ToList();
		}
	}
}
