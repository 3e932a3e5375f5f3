/*
 * Resolves RS-485 interfaces by unique id from a dictionary built at construction from the
 * interface models in the project settings. On a miss it searches the settings again and caches
 * any match, so interfaces added later become visible. When nothing matches it returns null
 * without caching, and a later lookup searches again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceRs485.Models;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.DeviceInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class Rs485InterfaceRepository : IRs485InterfaceRepository
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly Dictionary<Guid, BaseInterfaceRs485Model> _interfaces;

        internal Rs485InterfaceRepository(IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo;
            // Only settings of type BaseInterfaceRs485Model are kept, and a duplicate UniqueId
            // makes ToDictionary throw.
            _interfaces = projectSettingsModelRepo.GetAll().OfType<BaseInterfaceRs485Model>().ToDictionary(item => item.UniqueId, item => item);
        }

        public IRs485InterfaceInfo? GetByUniqueId(Guid interfaceUId)
        {
            if (_interfaces.TryGetValue(interfaceUId, out var interfaceRs485Model))
            {
                return interfaceRs485Model;
            }

            // The search runs over the current settings, not over the dictionary built at
            // construction.
            var newInterface = GetInterfaces().FirstOrDefault(item => item.UniqueId.Equals(interfaceUId));
            if (newInterface != null)
            {
                _interfaces.Add(newInterface.UniqueId, newInterface);
            }

            return newInterface;
        }

        /// <summary>
        /// The full settings list is filtered on every call, so each miss in GetByUniqueId scans
        /// every setting.
        /// </summary>
        private IEnumerable<BaseInterfaceRs485Model> GetInterfaces()
        {
            return _projectSettingsModelRepo.GetAll().OfType<BaseInterfaceRs485Model>();
        }
    }
}
