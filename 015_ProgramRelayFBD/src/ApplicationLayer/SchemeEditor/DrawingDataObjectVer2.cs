/*
 * Extends DrawingDataObject with mapping parameter snapshots. GetObjectData writes them after the
 * base data, and the serialization constructor reads them back under the same key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.Diagram;
using Nevron.Dom;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	[Serializable]
	public sealed class DrawingDataObjectVer2 : DrawingDataObject
	{
		/// <summary>
		/// This list does not rely on field serialization. It travels only through GetObjectData
		/// and the serialization constructor.
		/// </summary>
		[field: NonSerialized]
		public List<MappingParameterSnapshot> MappingParameterSnapshots { get; }

		public DrawingDataObjectVer2(
			NDrawingDocument drawing,
			NNodeList elements,
			IEnumerable<IVariableDescriptor> variableInfos,
			IEnumerable<Stream> macroTemplates,
			IEnumerable<MappingParameterSnapshot> mappingParameterSnapshots)
			: base(drawing, elements, variableInfos, macroTemplates)
		{
			// ToList keeps a separate list, so later changes to the caller's sequence are not
			// seen. A null argument throws.
			MappingParameterSnapshots = mappingParameterSnapshots.ToList();
		}

		public DrawingDataObjectVer2(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// The key must match the one written in GetObjectData.
			MappingParameterSnapshots = (List<MappingParameterSnapshot>)info.GetValue("MappingParameterSnapshots",
				typeof(List<MappingParameterSnapshot>));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("MappingParameterSnapshots", MappingParameterSnapshots);
		}
	}
}
