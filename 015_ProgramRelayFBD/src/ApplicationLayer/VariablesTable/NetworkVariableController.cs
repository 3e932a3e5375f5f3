/*
 * Manages Modbus devices and their variables in a drawing document. It adds and removes interface
 * and device models in the project settings, and it creates or removes the document variables that
 * mirror each device variable. A device variable is tied to its document variable by holding that
 * variable's UniqueId in VariableId, and removal, the removal check and lookups all follow this
 * link. Removing an interface or a device first checks that nothing outside the removed subtree
 * references its variables. Each device's variables, catalog sections and references are then
 * cleared before the model is detached.
 */
using DomainTemplates;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    internal sealed class NetworkVariableController : BaseVariablesController, IVariableCollectionController
    {
        private readonly DrawingDocument _drawing;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IVariableReferenceService _variableReferenceService;

        public NetworkVariableController(
            DrawingDocument drawing,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IVariableReferenceService variableReferenceService) :
                base(drawing.ManagerInfoVariables)
        {
            _drawing = drawing;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _variableReferenceService = variableReferenceService;
        }

        /// <summary>
        /// Returns false when any document variable backing a device variable of this model or its
        /// children has a reference whose target is neither one of those devices nor one of their
        /// variables. References that stay inside the removed subtree do not block removal. For
        /// example, a variable referenced only by its own device passes, while one used by an
        /// outside element fails.
        /// </summary>
        private bool CanRemoveModelInfo(IModelInfo modelInfo)
        {
            // The model itself is appended so that a device passed directly is checked too; OfType
            // drops any item that is not an IModbusDevice.
            List<IModbusDevice> deviceModels = modelInfo.GetModelChildren().Concat(new[] { modelInfo }).OfType<IModbusDevice>().ToList();
            var variableInfos = deviceModels.SelectMany(device => device.GetDeviceVariables()).ToArray();
            IEnumerable<Guid> idCollection = variableInfos.Select((IModbusDeviceVariable varInfo) => varInfo.VariableId);
            return !_documentVariables.GetVariables(variable => idCollection.Contains(variable.UniqueId))
                .Any(variableInfo => variableInfo.GetReferences().Any(reference =>
                    !deviceModels.Any(reference.EqualsTarget) && !variableInfos.Any(reference.EqualsTarget)));
        }

        public void AddInterfaceInfo(IModelInfo interfaceModel)
        {
            _projectSettingsModelRepo.Add(interfaceModel);
        }

        public void RemoveInterfaceInfo(IModelInfo interfaceModel)
        {
            if (!CanRemoveModelInfo(interfaceModel))
            {
                throw new InvalidOperationException(Resources.String580);
            }
            IList<IModelInfo> modelChildren = interfaceModel.GetModelChildren();
            // The loop relies on RemoveDevice taking modelChildren[0] out of the list so the count
            // drops. Every child must be an IModbusDevice, or the cast throws.
            while (modelChildren.Count > 0)
            {
                var deviceInfo = (IModbusDevice)modelChildren[0];
                RemoveDevice(deviceInfo);
            }
            // The interface leaves the project settings only after all its devices are gone.
            _projectSettingsModelRepo.Remove(interfaceModel);
        }

        public void RemoveDeviceInfo(IRs485DeviceInfo deviceInfo)
        {
            if (!CanRemoveModelInfo(deviceInfo))
            {
                throw new InvalidOperationException(Resources.String579);
            }
            RemoveDevice(deviceInfo);
        }

        public void AddDeviceInfo(IModelInfo deviceModel)
        {
            // The device joins its parent's child list, so ParentModelInfo must already be set. A
            // read-only list is refused with an exception rather than a failing Add.
            IList<IModelInfo> modelChildren = deviceModel.ParentModelInfo.GetModelChildren();
            if (modelChildren.IsReadOnly)
            {
                throw new InvalidOperationException(Jalmenex.ExternalInterfaces.Properties.Resources.String4);
            }
            modelChildren.Add(deviceModel);
        }

        /// <summary>
        /// Cleans up in this order: the document variables and references of each device variable,
        /// then the device's root catalog sections, then the device itself. If the parent no longer
        /// lists the device, the final reference cleanup on the device is skipped.
        /// </summary>
        private void RemoveDevice(IModbusDevice deviceInfo)
        {
            IModelInfo modelInfo = deviceInfo.ParentModelInfo;
            // Iterates over a copy of the device variables, so changes made during removal do not
            // affect the loop.
            foreach (IModbusDeviceVariable modbusDeviceVariable in deviceInfo.GetDeviceVariables().ToArray())
            {
                _documentVariables.RemoveByUniqueId(modbusDeviceVariable.VariableId);
                if (modbusDeviceVariable is IVariableDescriptorContainer variableDescriptorContainer)
                {
                    foreach (IVariableDescriptor descriptor in variableDescriptorContainer.GetVariableDescriptors())
                    {
                        descriptor.RemoveAllVariableReferences(modbusDeviceVariable);
                    }
                }
            }
            // Only catalog sections tied to this device with no parent section are selected.
            VariableCatalogSection[] sections = _documentVariables.Catalog.GetSections(s => s.DeviceId == deviceInfo.UniqueId && s.Parent == null).ToArray();
            VariableMetaTypeExtensions.RemoveAllFromCatalog(sections, _documentVariables.Catalog, true);
            if (!modelInfo.GetModelChildren().Remove(deviceInfo))
            {
                return;
            }
            if (deviceInfo is not IVariableDescriptorContainer variableDescriptorContainerInfo)
            {
                return;
            }
            foreach (IVariableDescriptor descriptor in variableDescriptorContainerInfo.GetVariableDescriptors())
            {
                descriptor.RemoveAllVariableReferences(deviceInfo);
            }
        }

        /// <summary>
        /// Registers the model on the device first and then creates the matching document variable.
        /// In Control mode it is a retained NetworkVariableInfo; otherwise it is a
        /// RemoteNetworkVariableInfo tagged with the device's group name.
        /// </summary>
        public IVariableDescriptor AddVariableDescriptorFromModel(IModbusDevice deviceInfo, IModbusDeviceVariable variableModel)
        {
            deviceInfo.AddVariableModel(variableModel);
            string groupName = deviceInfo.GetGroupName();
            BaseVariableInfo? networkVariable;
            if (deviceInfo.Mode == Rs485Mode.Control)
            {
                networkVariable = new NetworkVariableInfo(variableModel as IRs485VariableInfo, _drawing.UniqueId) { IsRetain = true };
            }
            else
            {
                networkVariable = new RemoteNetworkVariableInfo(variableModel, groupName, _drawing.UniqueId);
            }
            // Stores the link that RemoveDevice, CanRemoveModelInfo and RemoveVariable later
            // follow through VariableId.
            variableModel.VariableId = networkVariable.UniqueId;
            _documentVariables.Add(networkVariable);
            return networkVariable;
        }

        public bool CanChangeTypeVariable(Guid variableId, VariableType newType)
        {
            // An unknown id yields null and the exception below; a descriptor that exists but is
            // not a BaseVariableInfo makes the cast throw.
            var variableInfo = (BaseVariableInfo?)_documentVariables.GetVariableDescriptor(variableId);
            if (variableInfo == null)
            {
                throw new InvalidOperationException(Resources.String562);
            }
            // Delegates to the overload that takes the variable itself.
            return CanChangeTypeVariable(variableInfo, newType);
        }

        /// <summary>
        /// Removes in three stages and stops at the first failure: the references, then the
        /// document variable, then the device settings entry.
        /// </summary>
        public Result RemoveVariable(IModbusDeviceVariable variableModel)
        {
            IVariableDescriptor variableInfo = _documentVariables.GetVariableDescriptor(variableModel.VariableId);
            if (variableInfo.GetReferences().Any())
            {
                // Opens the reference editor so the user can remove the references. If any remain
                // afterwards, removal is cancelled with a failure that carries no messages.
                _variableReferenceService.Edit(variableInfo, Jalmenex.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences, null, null);
                if (variableInfo.GetReferences().Any())
                {
                    return Result.Failure(Array.Empty<string>());
                }
            }
            Result result = RemoveVariableFromDocument(variableInfo);
            if (!result.IsSuccess)
            {
                return result;
            }
            return RemoveVariableFromDeviceSettings(variableModel);
        }
    }
}
