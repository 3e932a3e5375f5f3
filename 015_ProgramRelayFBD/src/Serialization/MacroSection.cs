/*
 * Restores macros from persisted sections and supplies the macro sections to save, which the
 * section loader builds. A section object is either a Macro, used as is, or a zipped stream. In
 * the zipped case, the template and metadata entries are unpacked into a Macro with its metadata
 * attached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.Diagram.Extensions;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.Macroes;


namespace ProgramRelayFBD.Serialization
{
	sealed class MacroSection : BaseSection
	{
		internal MacroSection(BaseSection next = null) : base(next) { }

		internal static Macro LoadSection(MemoryStream template, IFormView mainForm)
		{
			// A null template and a null result from the element service both end in
			// InvalidOperationException.
			if (template == null)
			{
				throw new InvalidOperationException();
			}

			var macres = mainForm.InitializeElementService.GetMacroInstance(template);
			if (macres == null)
			{
				throw new InvalidOperationException();
			}
			return macres;
		}

		/// <summary>
		/// The macros of the sections of the given name, matched ignoring case. A section holds the
		/// macro itself or a zipped template with its .tpl and .mtd entries.
		/// </summary>
		internal static IEnumerable<Macro> LoadMacrosFromSections(IEnumerable<NPersistentSection> sections, string sectionName) =>
			sections.Where(item => string.Equals(item.Name, sectionName, StringComparison.InvariantCultureIgnoreCase))
				.Select(section => LoadFromSection(section.Object));

		private static Macro LoadFromSection(object obj)
		{
			// A non-stream object is cast straight to Macro, which throws if it is anything else.
			if (!(obj is Stream stream))
				return (Macro)obj;
			if (!Zipper.IsZipped(stream))
				throw new SerializationException();

			using (var buffer = new MemoryStream())
			{
				Zipper.Decompress(stream, buffer, ".tpl");
				var macro = (Macro)new Nevron.Diagram.Extensions.PersistencyManager().Serializer.LoadFromStream(typeof(Macro), buffer);
				using (var metaData = new MemoryStream())
				{
					Zipper.Decompress(stream, metaData, ".mtd");
					// The "as" cast leaves MetaData null when the entry holds some other metadata
					// type.
					macro.MetaData = ComponentMetaDataBase.LoadFromStream(metaData) as MacroMetaData;
				}
				return macro;
			}
		}

		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			return loader.CreateMacroPersistentSection();
		}
	}
}
