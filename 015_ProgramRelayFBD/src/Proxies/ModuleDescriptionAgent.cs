/*
 * Loads the module device descriptions of the current brand once and caches them for every later
 * call through a single shared instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Jalmenex.ProgrammableRelay;
using Jalmenex.General;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.Proxies
{
    internal sealed class ModuleDescriptionAgent
    {
        /// <summary>
        /// Null until a load completes.
        /// </summary>
        private List<DeviceDescription> _moduleDescriptions;

        private static readonly ModuleDescriptionAgent _instance = new ModuleDescriptionAgent();

        public static ModuleDescriptionAgent Instance => _instance;

        private ModuleDescriptionAgent()
        {
        }

        internal IEnumerable<DeviceDescription> GetModuleDescriptions()
        {
            if (_moduleDescriptions != null)
            {
                return _moduleDescriptions;
            }
            var serializer = DeviceDescriptionSerializer.CreateInstance();
            ISourceData targetsSource = Brand.Current.GetTargetsSource();
                
            // ToList loads every description before the cache is set, so a failure leaves the
            // cache null and the next call loads again. Each source item is disposed once its
            // description has been read.
            return _moduleDescriptions = targetsSource.GetModuleTargets().Select(item =>
            {
                using (item)
                {
                    // The inputs and outputs are numbered in their order, as those of a module packet.
                    var description = DeviceDescription.LoadDescription(item, serializer);
                    description.AssignInputVariableIndexes();
                    description.AssignOutputVariableIndexes();
                    return description;
                }
            }).ToList();
        }
    }
}
