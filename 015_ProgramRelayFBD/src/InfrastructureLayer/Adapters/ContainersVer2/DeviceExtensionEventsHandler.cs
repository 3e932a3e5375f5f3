/*
 * Handles two events for device extension modules. On removal, it checks that the module is
 * registered and removes it from the project document and the settings repository. It then
 * detaches variable references that point at the module and cleans up the hardware target's
 * deployment once no other extension uses that hardware. On a slot change, it retitles the
 * module's input and output elements on the active layer using the device description and the new
 * slot number, then refreshes the views.
 */
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.Presenters;

// ReSharper disable PossibleMultipleEnumeration

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    public sealed class DeviceExtensionEventsHandler : IDeviceExtensionEventsHandler
    {
        /// <summary>
        /// Looks up per-hardware targets by the module's HardwareDev string; they supply device
        /// descriptions and deployment cleanup.
        /// </summary>
        private readonly IDeviceExtensionTargetRepository _deviceExtensionTargetRepository;
        private readonly RemoveDeviceExtensionService _removeDeviceExtensionService;
        /// <summary>
        /// Source of the current project DrawingDocument for each handler call.
        /// </summary>
        private readonly IFormView _view;
        /// <summary>
        /// Holds the registered extension module models that the removal handler checks against and
        /// updates.
        /// </summary>
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        public DeviceExtensionEventsHandler(IDeviceExtensionTargetRepository deviceExtensionTargetRepository, IEventAggregator eventAggregator,
            RemoveDeviceExtensionService removeDeviceExtensionService, IFormView view, IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _deviceExtensionTargetRepository = deviceExtensionTargetRepository;
            _removeDeviceExtensionService = removeDeviceExtensionService;
            _view = view;
            _projectSettingsModelRepo = projectSettingsModelRepo;
        }

        /// <summary>
        /// Validation and project removal both happen before any state changes, so a throw in
        /// either step leaves the repository and variable references untouched.
        /// </summary>
        public void ExtensionModuleRemovingEventHandler(DeviceExtensionModelRemovingEvent args)
        {
            // Local copy of the registered models, later used to decide whether other modules
            // still share the removed module's hardware.
            List<IModelInfo> deviceModulesOptions = _projectSettingsModelRepo.GetDeviceExtensionModels().Cast<IModelInfo>().ToList();
            IDeviceModuleModelInfo extensionModel = args.DeviceExtensionModuleModel;

            // Unregistered modules are rejected; the exception message is the literal name of the
            // list, not a localized text.
            if (!deviceModulesOptions.Contains(extensionModel))
            {
                throw new System.InvalidOperationException(nameof(deviceModulesOptions));
            }

            // A false result from the removal service stops the handler before the repository or
            // references are touched.
            if (!_removeDeviceExtensionService.RemoveFromProject(extensionModel, _view.GetProjectDocument()))
            {
                throw new System.InvalidOperationException(Properties.Resources.String198);
            }

            // Dropping the model from the local copy first matters: otherwise the check below
            // would match the removed module itself and cleanup would never run.
            deviceModulesOptions.Remove(extensionModel);
            _projectSettingsModelRepo.Remove(extensionModel);

            RemoveExtensionVariableReferences(extensionModel);

            // HardwareDev is compared case-insensitively, so "DevA" and "deva" count as the same
            // hardware and block cleanup.
            if (deviceModulesOptions.OfType<DeviceExtensionModel>().Any(item => string.Equals(item.HardwareDev, extensionModel.HardwareDev, System.StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            // Reached only when no remaining extension uses this hardware, so its deployment is
            // cleaned up once, by the last module removed.
            _deviceExtensionTargetRepository.GetByDev(extensionModel.HardwareDev).CleanupDeployment();
        }

        /// <summary>
        /// The model must be a DeviceExtensionModel, because the filter casts it to read UniqueId;
        /// any other type throws InvalidCastException.
        /// </summary>
        private void RemoveExtensionVariableReferences(IDeviceModuleModelInfo extensionModel)
        {
            IEnumerable<BaseVariableInfo> variables = _view.GetProjectDocument().ManagerInfoVariables.GetVariables(item => item.GetReferences().OfType<VariableReferenceFromContainer>()
                .Any(reference => reference.DeviceInstanceId.Equals(((DeviceExtensionModel)extensionModel).UniqueId)));

            foreach (BaseVariableInfo variableInfo in variables)
            {
                // Single requires each matched variable to hold exactly one container reference;
                // zero or several make it throw.
                VariableReferenceFromContainer reference = variableInfo.GetReferences().OfType<VariableReferenceFromContainer>().Single();
                variableInfo.RemoveVariableReference(reference);
            }
        }

        /// <summary>
        /// Inputs are retitled before outputs, so an exception part-way leaves the titles already
        /// changed in place.
        /// </summary>
        public void ExtensionModuleSlotChangedEventHandler(DeviceExtensionSlotChangedEvent args)
        {
            IDeviceModuleModelInfo extensionModel = args.DeviceExtensionModel;

            // Slot numbers are zero-based but shown one-based: SlotNumber 0 is formatted into the
            // template as 1.
            string namePostfix = string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.TitleSlotTemplate, extensionModel.SlotNumber + 1);

            DrawingDocument document = _view.GetProjectDocument();
            // The description gives the base titles for the module's variables, matched by
            // VariableIndex.
            Jalmenex.ProgrammableRelay.DeviceDescription description = _deviceExtensionTargetRepository.GetByDev(extensionModel.HardwareDev).GetDeviceDescription();

            System.Guid[] inputIdentificators = extensionModel.InputIdentificators.ToArray();

            foreach (System.Guid guid in inputIdentificators)
            {
                // Elements are looked up by unique id on the active layer only; a missing element
                // raises ELementIdNotFound with its guid.
                IDynamicElement element = (IDynamicElement)document.ActiveLayer.GetChildFromUniqueId(guid);

                if (element == null)
                {
                    throw new System.InvalidOperationException(string.Format(Properties.Resources.ELementIdNotFound, guid));
                }

                // First throws if the description has no input whose VariableIndex equals the
                // element's Index.
                string name = description.InputDescriptions.First(item => item.VariableIndex == element.Index).Title;

                element.Title = name + namePostfix;
            }

            System.Guid[] outputIdentificators = extensionModel.OutputIdentificators.ToArray();

            foreach (System.Guid guid in outputIdentificators)
            {
                IDynamicElement element = (IDynamicElement)document.ActiveLayer.GetChildFromUniqueId(guid);

                if (element == null)
                {
                    throw new System.InvalidOperationException(string.Format(Properties.Resources.ELementIdNotFound, guid));
                }

                // Same lookup as for inputs, but against the description's output list.
                string name = description.OutputDescriptions.First(item => item.VariableIndex == element.Index).Title;

                element.Title = name + namePostfix;
            }

            // Redraws all views once, after every title has been set.
            document.SmartRefreshAllViews();
        }
    }
}
