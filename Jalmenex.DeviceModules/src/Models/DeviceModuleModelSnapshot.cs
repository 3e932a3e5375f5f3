/*
 * Immutable saved state of a DeviceModuleModel, made by CreateSnapshot and read by FromSnapshot.
 * The slot is kept counted from 0.
 */
using System;

namespace Jalmenex.DeviceModules.Models
{
    /// <summary>
    /// Сохраняемое состояние модуля расширения.
    /// </summary>
    public sealed class DeviceModuleModelSnapshot
    {
        public DeviceModuleModelSnapshot(Guid uniqueId, string hardwareDev, uint slotNumber, Guid[] inputIdentificators,
            Guid[] outputIdentificators, string name, Guid statusVariableUId)
        {
            UniqueId = uniqueId;
            HardwareDev = hardwareDev;
            SlotNumber = slotNumber;
            // Null id arrays become empty arrays, so FromSnapshot can add them without a null
            // check. Non-null arrays are kept as given.
            InputIdentificators = inputIdentificators ?? new Guid[0];
            OutputIdentificators = outputIdentificators ?? new Guid[0];
            Name = name;
            StatusVariableUId = statusVariableUId;
        }

        public Guid UniqueId { get; }

        public string HardwareDev { get; }

        public uint SlotNumber { get; }

        public Guid[] InputIdentificators { get; }

        public Guid[] OutputIdentificators { get; }

        public string Name { get; }

        /// <summary>
        /// Переменная, в которую прибор пишет состояние модуля; Guid.Empty - переменной нет.
        /// </summary>
        public Guid StatusVariableUId { get; }
    }
}
