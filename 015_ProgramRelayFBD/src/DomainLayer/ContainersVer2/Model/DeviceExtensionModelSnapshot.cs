/*
 * Holds a fixed copy of an extension module's settings: its id, name, hardware string, slot, input
 * and output ids, and container differences. The constructor copies each sequence into a new
 * array, so later edits to the source lists do not reach the snapshot. A null sequence throws from
 * ToArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// Immutable state of a device extension model for storing it in the project.
    /// </summary>
    public sealed class DeviceExtensionModelSnapshot
    {
        public Guid UniqueId { get; }
        public string Name { get; }
        public string HardwareDev { get; }
        public uint SlotNumber { get; }
        public IReadOnlyList<Guid> InputIdentificators { get; }
        public IReadOnlyList<Guid> OutputIdentificators { get; }
        public IReadOnlyList<IModelInfo> ContainerDifferences { get; }

        public DeviceExtensionModelSnapshot(Guid uniqueId,
                                            string name,
                                            string hardwareDev,
                                            uint slotNumber,
                                            IEnumerable<Guid> inputIdentificators,
                                            IEnumerable<Guid> outputIdentificators,
                                            IEnumerable<IModelInfo> containerDifferences)
        {
            UniqueId = uniqueId;
            Name = name;
            HardwareDev = hardwareDev;
            SlotNumber = slotNumber;
            // ToArray enumerates a lazy sequence once, here, so the snapshot keeps the values as
            // they were at construction.
            InputIdentificators = inputIdentificators.ToArray();
            OutputIdentificators = outputIdentificators.ToArray();
            ContainerDifferences = containerDifferences.ToArray();
        }
    }
}
