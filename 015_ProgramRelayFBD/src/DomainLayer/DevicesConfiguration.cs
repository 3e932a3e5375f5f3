/*
 * Holds an ordered list of device configurations in which the first entry is the main device and
 * every later entry is a module; construction copies the sequence and rejects an empty one.
 */
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Annotations;

namespace ProgramRelayFBD.DomainLayer
{
    public sealed class DevicesConfiguration
    {
        private readonly List<ConfigurationItem> _devices;

        public DevicesConfiguration(IEnumerable<ConfigurationItem> devices)
        {
            _devices = devices.ToList();
            if (_devices.Count < 1)
                throw new ArgumentException(Resources.ConfigurationMustContainAtLeastOneDevice, "devices");
        }

        [NotNull]
        internal ConfigurationItem GetMainDeviceConfiguration()
        {
            // Index 0 always exists because the constructor refuses fewer than one item.
            return _devices.ElementAt(0);
        }

        internal IEnumerable<ConfigurationItem> GetModuleDeviceConfigurations()
        {
            // For a configuration with a single device this yields an empty sequence.
            return _devices.Skip(1);
        }
    }
}
