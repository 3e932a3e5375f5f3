/*
 * Saves screen data as a "Screens" section that also names the visualization assembly and class.
 * On load, it uses those names to load that module and hands it the saved data.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Serialization
{
	sealed class ScreenSection : BaseSection
	{
		const uint CurrentVersion = 1;

		readonly object _data;

		internal ScreenSection(object data, BaseSection next = null) : base(next)
		{
			_data = new VisualizationLibraryInfo(@"Jalmenex.Visualization.dll", @"Jalmenex.Visualization.VisualizationAdapter", data);
		}

		internal static void LoadSection(IFormView mainForm, NPersistentSection section)
		{
			var versionSection = section.Object as VersionSection;
			if (versionSection == null)
			{
				throw new System.Runtime.Serialization.SerializationException(Resources.String563);
			}

			// Only version 1 is read, and other versions are skipped without error.
			switch (versionSection.Version)
			{
				case 1: Deserialize((VisualizationLibraryInfo)versionSection.Object, mainForm); break;
			}
		}

		static void Deserialize(VisualizationLibraryInfo info, IFormView mainForm)
		{
			// A null object in the version section passes the cast as null and is caught here.
			if (info == null)
			{
				throw new InvalidOperationException(Resources.String518);
			}
			var module = mainForm.Presenter.LoadVisualizationModule(info.FileName, info.NameClass);
			// Data must be a byte sequence, or the cast throws.
			module.Deserialize((IEnumerable<byte>)info.Data);
		}

		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			yield return new NPersistentSection("Screens", new VersionSection(CurrentVersion, _data));
		}
	}
}
