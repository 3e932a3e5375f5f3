/*
 * Saves the drawing document as a "Document" section at version 2. On load, it returns the
 * document, registers a device settings command chosen by the saved version, and sets the
 * project's device description from the document's dev value.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Commands;

namespace ProgramRelayFBD.Serialization
{
	sealed class ProjectSection : BaseSection
	{
		const uint CurrentVersion = 2;
		readonly NDrawingDocument _document;

		internal ProjectSection(BaseSection next, NDrawingDocument document)
			: base(next)
		{
			_document = document;
		}

		internal static DrawingDocument LoadSection(IFormView mainForm, NPersistentSection section, IDeviceAdjustmentOptionsRepository deviceAdjustmentOptionsRepo)
		{
			DrawingDocument ndrawingDocument;

			var versionSection = section.Object as VersionSection;
			// Versioned sections pick their command from the version, and unversioned ones use the
			// presenter's device options create command.
			if (versionSection != null)
			{
				// The cast throws if the object is not a DrawingDocument.
				ndrawingDocument = (DrawingDocument)versionSection.Object;
				mainForm.SerializationPresenter.AddDeserializationCommand(CreateDeviceSettingsCommand(versionSection.Version, mainForm, deviceAdjustmentOptionsRepo));
				
			}
			else
			{
				ndrawingDocument = (DrawingDocument)section.Object;
				mainForm.SerializationPresenter.AddDeserializationCommand(mainForm.Presenter.DeviceOptionsCreateCommand);
			}
			mainForm.Presenter.SetProjectDeviceDescriptionByDev(ndrawingDocument.DeviceDescription.Dev);
			return ndrawingDocument;
		}

		static ProgramRelayFBD.ICommand CreateDeviceSettingsCommand(uint version, IFormView mainForm, IDeviceAdjustmentOptionsRepository deviceAdjustmentOptionsRepo)
		{
			// Version 1 gets the default device settings command and version 2 the one for missing
			// settings. Any other version throws SerializationException before the document is
			// returned.
			switch (version)
			{
				case 1: return new LoadDefaultDeviceSettingCommand(mainForm, deviceAdjustmentOptionsRepo);
				case 2: return new LoadMissingDeviceSettingCommand(mainForm, deviceAdjustmentOptionsRepo);

				default:
					throw new System.Runtime.Serialization.SerializationException();
			}
		}

		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			yield return new NPersistentSection("Document", new VersionSection(CurrentVersion, _document));
		}
	}
}
