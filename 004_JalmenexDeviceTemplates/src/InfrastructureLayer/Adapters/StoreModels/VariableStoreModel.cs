/*
 * The JSON shape of one template variable: its identity, register layout, read and write
 * functions, owner device and polling period. Enum-like values are kept as integers.
 */
namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.StoreModels
{
    public class VariableStoreModel
    {
        public System.Guid UniqueId { get; init; }
        public string Name { get; init; } = default!;
        public int DataType { get; init; }
        public uint Register { get; init; }
        public int RegisterCount { get; init; }
        public uint BitNumber { get; init; }
        public int ReadFunction { get; init; }
        public int WriteFunction { get; init; }
        public string Comment { get; init; } = default!;
        public System.Guid OwnerDeviceId { get; init; }
        /// <summary>
        /// Because it is nullable, a template that lacks this field reads it as null rather than
        /// false.
        /// </summary>
        public bool? WritedVariableToChanged { get; init; }
        public uint PollingPeriod { get; init; }
    }
}
