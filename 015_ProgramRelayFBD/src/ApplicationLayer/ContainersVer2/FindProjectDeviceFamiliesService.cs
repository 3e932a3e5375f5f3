/*
 * Collects the device families a project uses: the families of those device extensions that are
 * container-system models, followed by the main family. Extensions of other model types or
 * families are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class FindProjectDeviceFamiliesService
    {
        private readonly IProjectModuleModelsContainer _projectModels;
        private readonly ContainersVer2System _mainDeviceFamily;

        public FindProjectDeviceFamiliesService(
            IProjectModuleModelsContainer projectModels,
            ContainersVer2System mainDeviceFamily)
        {
            _projectModels = projectModels
                ?? throw new ArgumentNullException(nameof(projectModels));

            _mainDeviceFamily = mainDeviceFamily
                ?? throw new ArgumentNullException(nameof(mainDeviceFamily));
        }

        /// <summary>
        /// The main family is always last, and the sequence is lazy, so the extensions are queried
        /// again each time it is enumerated.
        /// </summary>
        public IEnumerable<ContainersVer2System> FindAll()
        {
            var extensionsFamilies = _projectModels.GetDeviceExtensions()
                .OfType<DomainLayer.ContainersVer2.Model.DeviceExtensionModel>()
                .Select(item => item.DeviceDescription.DeviceFamily)
                .OfType<ContainersVer2System>();

            return extensionsFamilies
                .Concat(new[] { _mainDeviceFamily });
        }
    }
}
