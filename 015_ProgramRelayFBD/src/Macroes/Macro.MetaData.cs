using System;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;

namespace ProgramRelayFBD.Macroes
{
	public partial class Macro : IMacroDocument
	{
		private MacroMetaData _metaData;

		/// <summary>
		/// Description of the macro for the component library: its name, group, inputs and
		/// outputs.
		/// </summary>
		public MacroMetaData MetaData
		{
			get => _metaData ??= new MacroMetaData { UniqueId = UniqueId, ModificationId = IdLastUpdating };
			set => _metaData = value;
		}

		public string DocumentName => MetaData.Name;

		public string Descriptor => MetaData.Description;

		public string GroupName => MetaData.GroupName;

		public override string GetTooltipDocument()
		{
			return string.IsNullOrEmpty(Descriptor) ? DocumentName : Descriptor;
		}

		/// <summary>
		/// Makes the macro a new one under the given name, as "save as" does: it gets new ids and
		/// counts as not saved yet.
		/// </summary>
		public void InitializeAsNew(string name)
		{
			UniqueId = Guid.NewGuid();
			IdLastUpdating = Guid.NewGuid();
			Name = name;
			Title = name;
			MetaData.Name = name;
			MetaData.UniqueId = UniqueId;
			MetaData.ModificationId = IdLastUpdating;
			IsNewDocument = true;
			IsModified = true;
		}
	}
}
