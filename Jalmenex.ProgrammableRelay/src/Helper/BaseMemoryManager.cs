using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;

namespace Jalmenex.ProgrammableRelay.Helper
{
    /// <summary>
    /// Places the variables and the reserved blocks of a program in the memories of the device, one
    /// after another, each aligned as the device wants. A memory that overflows raises
    /// <see cref="OutOfMemoryEvent"/>.
    /// </summary>
    public abstract class BaseMemoryManager
    {
        private readonly Dictionary<StorageType, int> _usedSizes = new Dictionary<StorageType, int>();

        protected BaseMemoryManager(DeviceDescription deviceDescription)
        {
            DeviceDescription = deviceDescription ?? throw new ArgumentNullException(nameof(deviceDescription));
        }

        protected DeviceDescription DeviceDescription { get; }

        /// <summary>
        /// Address of a new value of the given size in the memory that the kind stands for.
        /// </summary>
        public int Allocate(StorageType storageType, int size)
        {
            var memory = GetMemory(storageType);
            var usedSize = GetUsedSize(memory);
            var alignment = Math.Max(1, Math.Min(size, DeviceDescription.Architecture.Alignment));
            var address = usedSize + (alignment - usedSize % alignment) % alignment;
            Use(memory, address + size);
            return address;
        }

        public void Reserve(StorageType storageType, int size)
        {
            var memory = GetMemory(storageType);
            Use(memory, GetUsedSize(memory) + size);
        }

        /// <summary>
        /// Bytes taken in the memory that the kind stands for.
        /// </summary>
        public int GetUsedSize(StorageType storageType)
        {
            return _usedSizes.TryGetValue(GetMemory(storageType), out var size) ? size : 0;
        }

        /// <summary>
        /// Bytes taken in the given memory itself; 0 when the device keeps values of that kind in
        /// another memory.
        /// </summary>
        public int GetUsedSizeOfMemory(StorageType memory)
        {
            return GetMemory(memory) == memory ? GetUsedSize(memory) : 0;
        }

        /// <summary>
        /// The memory of the device that holds values of the given kind.
        /// </summary>
        protected abstract StorageType GetMemory(StorageType storageType);

        /// <summary>
        /// Size of the memory; below 0 when the device sets no limit.
        /// </summary>
        protected virtual int GetMemorySize(StorageType memory)
        {
            return DeviceDescription.Architecture.StorageDescriptions.FirstOrDefault(item => item.StorageType == memory)?.Size ?? -1;
        }

        protected bool IsDescribed(StorageType storageType)
        {
            return DeviceDescription.ExistTypeStorage(DeviceDescription, storageType);
        }

        private void Use(StorageType memory, int usedSize)
        {
            _usedSizes[memory] = usedSize;
            var size = GetMemorySize(memory);
            if (size >= 0 && usedSize > size)
            {
                DomainEvents.Raise(new OutOfMemoryEvent(memory, usedSize, size));
            }
        }
    }
}
