/*
 * Turns a DeviceSystemFile into a store model that keeps its name and path unchanged. The Modbus
 * address is kept as text with "0x" put in front of it.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    public class DeviceSystemFileStoreModel
    {
        public string FileName { get; init; }

        public string FilePath { get; init; }

        public string IdxModBus { get; init; }

        /// <summary>
        /// The prefix is added to the address's text, not converted, so an address that renders as
        /// 26 is stored as "0x26".
        /// </summary>
        internal static DeviceSystemFileStoreModel From(DeviceSystemFile systemFile)
        {
            return new DeviceSystemFileStoreModel
            {
                FileName = systemFile.Name,
                FilePath = systemFile.Path,
                IdxModBus = $"0x{systemFile.AddressByModbus}",
            };
        }
    }
}
