using Jalmenex.ProgrammableRelay.Helper;

namespace Jalmenex.ProgrammableRelay.WithoutContainers
{
    /// <summary>
    /// Memory of a device that keeps every variable of the program in its RAM; the inputs and
    /// outputs and the memories of the system and of the visualization stay apart.
    /// </summary>
    public sealed class ManagerRam : BaseMemoryManager
    {
        public ManagerRam(DeviceDescription deviceDescription)
            : base(deviceDescription)
        {
        }

        protected override StorageType GetMemory(StorageType storageType)
        {
            switch (storageType)
            {
                case StorageType.Input:
                case StorageType.Output:
                case StorageType.InputOutput:
                case StorageType.SystemRetain:
                case StorageType.SystemRam:
                case StorageType.Rom:
                case StorageType.VisualizationRam:
                case StorageType.VisualizationRom:
                case StorageType.VisualizationResourcesRom:
                    return storageType;
                default:
                    return StorageType.Ram;
            }
        }

        protected override int GetMemorySize(StorageType memory)
        {
            var size = base.GetMemorySize(memory);
            if (size < 0 && memory == StorageType.Ram && DeviceDescription.DeviceFamily?.MaxRamSize > 0)
            {
                return DeviceDescription.DeviceFamily.MaxRamSize;
            }

            return size;
        }
    }
}
