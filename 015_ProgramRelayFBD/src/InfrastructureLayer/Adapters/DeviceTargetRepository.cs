/*
 * Stores device targets in a dictionary keyed by each target's dev parameter value, read once when
 * the target is added. Lookups go by that key, by group name, or by the reserved key "macro",
 * which one method returns and another leaves out.
 */
using ProgramRelayFBD.DomainLayer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class DeviceTargetRepository : IDeviceTargetRepository
    {
        public void AddTarget(IDeviceTarget target)
        {
            // Dictionary.Add throws on a duplicate or null key, so each dev parameter value can be
            // registered only once.
            _deviceTargets.Add(target.GetDevParameterValue(), target);
        }

        public IDeviceTarget GetMacroTarget()
        {
            return GetByDevValue("macro");
        }

        public IDeviceTarget GetByDevValue(string devParameterValue)
        {
            // The query is looked up as given, then lowercased, while stored keys are matched
            // exactly as added. Returns null when nothing matches.
            if (!_deviceTargets.TryGetValue(devParameterValue, out var result)
                && !_deviceTargets.TryGetValue(devParameterValue.ToLowerInvariant(), out result))
                return null;

            return result;
        }

        public IEnumerable<IDeviceTarget> GetAllButMacro()
        {
            // The result is lazy, so it reflects targets added before enumeration, and the key is
            // re-read from each target and compared case-sensitively with "macro".
            return _deviceTargets.Values.Where(item => !String.Equals(item.GetDevParameterValue(), "macro", StringComparison.Ordinal));
        }

        public IEnumerable<IDeviceTarget> GetByGroupName(string groupName)
        {
            // Group names are compared ignoring case, unlike the dictionary keys, and a null group
            // name matches only targets whose GroupName is null.
            return _deviceTargets.Values.Where(item => String.Equals(groupName, item.GroupName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The default comparer is case-sensitive, which is why lookups also try the lowercased
        /// query.
        /// </summary>
        private readonly Dictionary<string, IDeviceTarget> _deviceTargets = new Dictionary<string, IDeviceTarget>();
    }
}
