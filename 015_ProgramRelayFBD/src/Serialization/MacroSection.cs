using System;
using System.Collections.Generic;
using System.IO;
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.Macroes;


namespace ProgramRelayFBD.Serialization
{
	sealed class MacroSection : BaseSection
	{
		internal MacroSection(BaseSection next = null) : base(next) { }

		/// <summary>
		/// Throws rather than returning null when there is no template or no macro can be built
		/// from it.
		/// </summary>
		internal static Macro LoadSection(MemoryStream template, IFormView mainForm)
		{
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
		/// Section content is built entirely by the loader.
		/// </summary>
		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			return loader.CreateMacroPersistentSection();
		}
	}
}
