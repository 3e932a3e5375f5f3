/*
 * Saves each module description as its own "Modules" section, holding the description's bytes
 * under version 1. On load, it adds the description back to the form's module list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Nevron.Diagram.Extensions;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Serialization
{
	sealed class ModuleSection : BaseSection
	{
		const uint CurrentVersion = 1;

		internal ModuleSection(BaseSection next) : base(next) { }

		internal static void LoadSection(IFormView mainForm, NPersistentSection section)
		{
			var versionSection = section.Object as VersionSection;
			// An unversioned section holds the description as a MemoryStream, and any other object
			// type is skipped without error.
			if (versionSection == null)
			{
				var objects = section.Object as MemoryStream;
				if (objects != null)
				{
					mainForm.ListModuleDescriptions.Add(ModuleDescription.LoadDescription(objects));
				}
				return;
			}

			// Versions other than 1 add nothing.
			switch (versionSection.Version)
			{
				case 1:
					var buffer = versionSection.Object as byte[];
					if (buffer != null)
					{
						using (var memoryStream = new MemoryStream(buffer))
						{
							mainForm.ListModuleDescriptions.Add(
								ModuleDescription.LoadDescription(memoryStream));
						}
					}
					break;
			}
		}

		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			var mf = loader.MainForm;
			foreach (var item in mf.ListModuleDescriptions)
			{
				using (var ms = new MemoryStream())
				{
					item.SaveDescription(ms);
					// ToArray copies the bytes, so the section does not depend on the stream that
					// is disposed after it.
					yield return new NPersistentSection("Modules", new VersionSection(CurrentVersion, ms.ToArray()));
				}
			}
		}
	}
}
