namespace Jalmenex.ProgrammableRelay.Helper
{
    /// <summary>
    /// Memory of a device that describes each of its memories: a variable goes to the memory of its
    /// kind, or to the RAM when the device has no memory of that kind.
    /// </summary>
    public sealed class DynamicMemoryManager : BaseMemoryManager
    {
        public DynamicMemoryManager(DeviceDescription deviceDescription)
            : base(deviceDescription)
        {
        }

        protected override StorageType GetMemory(StorageType storageType)
        {
            if (storageType == StorageType.Input || storageType == StorageType.Output || IsDescribed(storageType))
            {
                return storageType;
            }

            return StorageType.Ram;
        }
    }
}
