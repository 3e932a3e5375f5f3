using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.Serialization;

namespace ProgramRelayFBD.Macroes
{
	public partial class Macro
	{
		/// <summary>
		/// Name of the section of a template that holds the macro itself.
		/// </summary>
		internal const string OwnerSectionName = "Macro";

		/// <summary>
		/// Name of the sections of a template that hold the macros the macro uses.
		/// </summary>
		internal const string ChildSectionName = "Macroes";

		/// <summary>
		/// Writes the macro as a template, with the macros it holds when asked.
		/// </summary>
		public bool SaveMacro(Stream stream, bool withInternalMacroes)
		{
			return SaveMacroAsTemplate(stream, withInternalMacroes ? GetInternalMacroes() : Enumerable.Empty<Macro>());
		}

		/// <summary>
		/// Writes the template of the macro: its own section and one for each of the given macros.
		/// </summary>
		public bool SaveMacroAsTemplate(Stream stream, IEnumerable<Macro> childMacroes)
		{
			SectionLoader.SaveSections(stream, new[] { new NPersistentSection(OwnerSectionName, this) }
				.Concat(childMacroes.Select(item => new NPersistentSection(ChildSectionName, item))));
			return true;
		}
	}
}
