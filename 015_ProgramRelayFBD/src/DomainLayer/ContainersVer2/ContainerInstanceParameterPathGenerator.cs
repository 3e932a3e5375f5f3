/*
 * Prefixes a parameter path with the slot of the device instance that owns it. The device is
 * looked up by id among the project's device adjustments and extensions. A zero container
 * modificator leaves the path unchanged.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DomainLayer.Interfaces;
    using IProjectModuleModelsContainer = ProgramRelayFBD.ApplicationLayer.Interfaces.IProjectModuleModelsContainer;
    using Jalmenex.ExternalInterfaces;
    using Resources = global::ProgramRelayFBD.Properties.Resources;

    public class ContainerInstanceParameterPathGenerator: IContainerInstanceParameterPathGenerator
    {
        private IProjectModuleModelsContainer _modelsContainer;

        public ContainerInstanceParameterPathGenerator(IProjectModuleModelsContainer modelsContainer)
        {
            _modelsContainer = modelsContainer;
        }

        /// <summary>
        /// Rebuilt on every call; only IDeviceInstance items are kept, so other adjustment or
        /// extension types can never match.
        /// </summary>
        private IEnumerable<IDeviceInstance> GetProjectContainerAdjustments()
        {
            return _modelsContainer.GetDeviceAdjustments()
                .Concat(_modelsContainer.GetDeviceExtensions())
                .OfType<IDeviceInstance>()
                .ToList();
        }

        public string GetInstancePath(Guid modelId ,string path)
        {
            var item = GetProjectContainerAdjustments().First(item1 => item1.UniqueId.Equals(modelId));
            if (item.ContainerModificator != 0)
            {
                // For modificator 3 and path "P", the result is SlotWithNumber formatted with 3,
                // then "->P".
                path = string.Format(Resources.SlotWithNumber, item.ContainerModificator) + "->" + path;
            }
            return path;
        }
    }
}
