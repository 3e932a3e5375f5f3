/*
 * Maps a device's DevValue to its obsolete-target info, read from an XML resource of the current
 * brand's targets source. The map is filled lazily on the first lookup, and unknown values return
 * null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.DeviceTargets;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Хранит информацию о всех устаревших устройствах
    /// </summary>
    internal class ObsoleteDeviceTargetRepository : IObsoleteDeviceTargetRepository
    {
        private const string ResourceFileName = "Jalmenex.ExternalData.ObsoleteDeviceTargets.xml";
        
        private readonly Dictionary<string, ObsoleteDeviceTargetInfo> _obsoleteTargets = new();

        public ObsoleteDeviceTargetInfo GetByDevValue(string devValue)
        {
            // An empty map triggers loading. If the resource yields no entries, loading runs again
            // on every lookup.
            if (_obsoleteTargets.Count == 0)
            {
                LoadObsoleteTargetInfos();
            }
            
            return _obsoleteTargets.GetValueOrDefault(devValue);
        }
        
        private void LoadObsoleteTargetInfos()
        {
            ISourceData data = Brand.Current.GetTargetsSource();
            var serializer = new XmlSerializer(typeof(List<ObsoleteDeviceTargetInfo>));
            // If deserialization does not produce a list, the method returns and leaves the map
            // empty.
            if (serializer.Deserialize(data.GetResource(ResourceFileName)) is not List<ObsoleteDeviceTargetInfo> list)
            {
                return;
            }

            foreach (var target in list)
            {
                // Two entries with the same DevValue make Add throw.
                _obsoleteTargets.Add(target.DevValue, target);
            }
        }
    }
}
