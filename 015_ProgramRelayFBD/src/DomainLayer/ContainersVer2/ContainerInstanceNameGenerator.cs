/*
 * Turns a container template name into the name of one device instance's container. The device is
 * found by id in a fresh list built from the project's device adjustments and extensions. If that
 * device has a nonzero container modificator, the name comes from
 * DescriptionItem.CreateInstanceContainerName. Otherwise the template name is returned as is.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DomainLayer.Interfaces;
    using IProjectModuleModelsContainer = ProgramRelayFBD.ApplicationLayer.Interfaces.IProjectModuleModelsContainer;
    using Jalmenex.DeviceContainersVer2;
    using Jalmenex.ExternalInterfaces;
    using Resources = ProgramRelayFBD.Properties.Resources;

    public class ContainerInstanceNameGenerator : IContainerInstanceNameGenerator
    {
        private readonly IProjectModuleModelsContainer _modelsContainer;

        public ContainerInstanceNameGenerator(IProjectModuleModelsContainer container)
        {
            _modelsContainer = container;
        }

        /// <summary>
        /// Rebuilt on every call, so each lookup sees the current project models; items that are
        /// not IDeviceInstance are dropped.
        /// </summary>
        private IEnumerable<IDeviceInstance> GetProjectContainerAdjustments()
        {
            return _modelsContainer.GetDeviceAdjustments()
                .Concat(_modelsContainer.GetDeviceExtensions())
                .OfType<IDeviceInstance>()
                .ToList();
        }

        public string GetContainerName(Guid modelId, string containerName)
        {
            // First throws InvalidOperationException when no listed device has this id.
            var item = GetProjectContainerAdjustments().First(item1 => item1.UniqueId.Equals(modelId));
            if (item.ContainerModificator != 0)
            {
                return DescriptionItem.CreateInstanceContainerName(containerName, item.ContainerModificator);
            }
            return containerName;
        }
    }
}
