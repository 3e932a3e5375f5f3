/*
 * The JSON shape of a device template entry: connection, polling and network settings plus the
 * variable list. Enum-like settings are kept as plain integers.
 */
using Jalmenex.DeviceTemplates.DomainLayer;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.StoreModels
{
    public class DeviceTemplateStoreModel
    {
        /// <summary>
        /// Version is stored and read back as it is; nothing here checks its value.
        /// </summary>
        public int Version { get; init; }
        public System.Guid UniqueId { get; init; }
        public uint Address { get; init; }
        public int Rs485Mode { get; init; }
        public bool IsElderRegForward { get; init; }
        public bool IsElderByteForward { get; init; }
        /// <summary>
        /// default! leaves reference properties null when the JSON lacks them, and no checks are
        /// made here.
        /// </summary>
        public VariableStoreModel[] VariableModels { get; init; } = default!;
        public uint Polling { get; init; }
        public uint TimeOut { get; init; }
        public uint Attempts { get; init; }
        public string Comment { get; init; } = default!;
        public bool UseGroupRequests { get; init; }
        
        public int RegistersPerRequestCount { get; init; }
        
        #region Network settings
        /// <summary>
        /// Being a byte array, the address is written by System.Text.Json as a Base64 string.
        /// </summary>
        public byte[] IpAddress { get; init; } = default!;
        public uint Port { get; init; }
        public int Protocol { get; init; }
        #endregion
        
        public int InterfaceType { get; init; }  
        
        public string VariableNamesPrefix { get; init; } = default!;
        
        public string VariableNamesPostfix { get; init; } = default!;
    }
}
