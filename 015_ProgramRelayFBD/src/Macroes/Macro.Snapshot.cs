/*
 * Extends the document snapshot of a macro with its password and last-update id. FromSnapshot
 * rebuilds the macro from that snapshot and the metadata it is given.
 */
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.DomainLayer.Macroes;

namespace ProgramRelayFBD.Macroes
{
	public partial class Macro
	{
		public new MacroDocumentSnapshot CreateSnapshot(ISpecification<BaseVariableInfo> variableSpecification)
		{
			return new MacroDocumentSnapshot(base.CreateSnapshot(variableSpecification), Password, IdLastUpdating);
		}

		/// <summary>
		/// The metadata comes from the caller, not from the snapshot, and the macro's name and
		/// title are both taken from it.
		/// </summary>
		public static Macro FromSnapshot(MacroDocumentSnapshot snapshot, MacroMetaData metaData)
		{
			var macro = new Macro(snapshot.DocumentSnapshot.DeviceDescription);
			// The document state is restored first, and the macro-specific fields are set after
			// it.
			macro.RestoreFromSnapshot(snapshot.DocumentSnapshot);
			macro.Password = snapshot.Password;
			macro.IdLastUpdating = snapshot.LastUpdatingId;
			macro.MetaData = metaData;
			macro.Name = metaData.Name;
			macro.Title = metaData.Name;
			return macro;
		}
	}
}
