/*
 * Caches device extension module models by unique id, loaded from the project settings repository.
 * The constructor fills the cache from a single call. A lookup of an unknown id queries the
 * repository again and caches the module if found, or throws InvalidOperationException if no model
 * has that id.
 */
using ProgramRelayFBD.DomainLayer;
using Jalmenex.ExternalInterfaces.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class ExtensionModuleRepository : IExtensionModuleRepository
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        private readonly Dictionary<Guid, IDeviceModuleModelInfo> _extensionModules;

        internal ExtensionModuleRepository(IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo;  
            // ToDictionary throws ArgumentException if two models share a UniqueId, so
            // construction fails when ids are duplicated.
            _extensionModules = _projectSettingsModelRepo.GetDeviceExtensionModels().ToDictionary(item => item.UniqueId);
        }

        public IDeviceModuleModelInfo LoadByUniqueId(Guid extensionModuleUId)
        {
            if (_extensionModules.TryGetValue(extensionModuleUId, out var module))
                return module;

            // Querying again picks up modules added to the settings after construction. If several
            // models match, FirstOrDefault takes the first.
            module = _projectSettingsModelRepo.GetDeviceExtensionModels()
                 .FirstOrDefault(item => item.UniqueId == extensionModuleUId) ??
                  throw new InvalidOperationException();
            _extensionModules.Add(extensionModuleUId, module);
            return module;
        }
    }
}
