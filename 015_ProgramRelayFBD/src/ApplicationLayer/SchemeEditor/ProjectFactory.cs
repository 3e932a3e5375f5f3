/*
 * Builds a new DrawingDocument for a device description. It first chooses the input/output factory
 * named in the description. The document builder then runs with that factory and adds the service
 * variable descriptors. A DocumentPasteService is registered next, using variable validators and
 * adapters derived from the device description and the network devices, plus the import and
 * name-truncation services. The default project name is set and IsModified is cleared last, so the
 * new project starts out unsaved-free.
 */
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.DomainLayer.Exceptions;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.PasteToDiagram;
using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
using Jalmenex.ControlLibrary;
using System;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.Factories;
using StorageType = Jalmenex.ProgrammableRelay.StorageType;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal sealed class ProjectFactory
    {
        /// <summary>
        /// Метод создания нового проекта.
        /// </summary>
        /// <param name="deviceDescription">Описание устройства, на основе которого будет создаваться схема документа.</param>
        public static DrawingDocument Create(
            DeviceDescription deviceDescription,
            INetworkDevicesInfo networkDevicesInfo,
            IImportComponentToProject importComponentToProjectService,
            IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository,
            IProjectSettingsModelRepository projectSettingsModelRepository,
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService)

        {
            // DeviceInputOutputFactory holds a type name. Type.GetType with true throws if the
            // type cannot be resolved, and only its simple class name is matched. A null name
            // gives the default factory, and any unlisted class throws NotSupportedException.
            InputOutputBaseDeviceFactory inputOuputDeviceFactory = deviceDescription.DeviceInputOutputFactory is not null
                    ? (Type.GetType(deviceDescription.DeviceInputOutputFactory, true).Name) switch
                    {
                        nameof(InputOutputDefaultFactory) => new InputOutputDefaultFactory(deviceDescription),
                        nameof(DynamicInputOutputFactory) =>
                            new DynamicInputOutputFactory(deviceDescription, containerTemplateRepository, descriptionItemRepository, projectSettingsModelRepository),
                        _ => throw new NotSupportedException()
                    }
                    : new InputOutputDefaultFactory(deviceDescription);

            var doc = new DrawingDocument.Builder<DrawingDocument>(deviceDescription)
                .SetInputsOutputsFactory(inputOuputDeviceFactory)
                .AddServiceVariableDescriptors()
                .GetResult();

            // Validators depend on both the device description and the network devices, while
            // adapters depend only on the network devices.
            doc.ServiceManager.AddService(new DocumentPasteService(
                CanSupportVariableValidator.GetVariableValidatorsForDocument(doc.DeviceDescription, networkDevicesInfo),
                VariableToProjectAdapter.GetVariableAdaptersForDocument(networkDevicesInfo),
                importComponentToProjectService,
                truncateNameToMaxLengthService));

            doc.Name = Resources.NewProject;
            doc.IsModified = false;
            return doc;
        }
    }
}
