/*
 * Lists the ContainersVer2System device families used by a project. It takes one family from each
 * device extension model, then appends the main family passed to the constructor, so the main
 * family is always the last item.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Jalmenex.ProgrammableRelay;
    using Jalmenex.ProgrammableRelay.Series200;
    using Interfaces;

    public class FindProjectDeviceFamiliesService
    {
        private readonly IProjectModuleModelsContainer _projectModels;
        private readonly ContainersVer2System _mainDeviceFamily;

        public FindProjectDeviceFamiliesService(IProjectModuleModelsContainer projectModels, ContainersVer2System mainDeviceFamily)
        {
            // Both dependencies are required, so FindAll never dereferences null fields.
            _projectModels = projectModels ?? throw new ArgumentNullException("projectModels");
            _mainDeviceFamily = mainDeviceFamily ?? throw new ArgumentNullException("mainDeviceFamily");
        }

        public IEnumerable<ContainersVer2System> FindAll()
        {
            // Deferred query, evaluated only when the result is enumerated. Extensions that are
            // not DeviceExtensionModel, or whose family is not ContainersVer2System, are skipped,
            // and repeated families are not merged.
            var deviceExtFamilies =
                _projectModels.GetDeviceExtensions()
                    .OfType<DeviceExtensionModel>()
                    .Select(item => item.DeviceExtensionDescription.DeviceFamily)
                    .OfType<ContainersVer2System>();

            var deviceFamilies = Enumerable.Repeat(_mainDeviceFamily, 1);

            return deviceExtFamilies.Concat(deviceFamilies);
        } 
    }
}
