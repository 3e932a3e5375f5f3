using DomainTemplates;
using Jalmenex.ProgrammableRelay.Properties;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Raised when the program needs more of a memory of the device than the device has.
    /// </summary>
    public sealed class OutOfMemoryEvent : DomainEvent
    {
        public OutOfMemoryEvent(StorageType storageType, int requiredSize, int size)
        {
            StorageType = storageType;
            RequiredSize = requiredSize;
            Size = size;
        }

        public StorageType StorageType { get; }

        public int RequiredSize { get; }

        public int Size { get; }

        public string Message => string.Format(Resources.OutOfMemory, StorageType, RequiredSize, Size);
    }
}
