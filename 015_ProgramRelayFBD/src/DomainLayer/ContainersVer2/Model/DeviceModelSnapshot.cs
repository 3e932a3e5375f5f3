/*
 * Captures the main device's id, slave-mode variables and container differences for storage.
 * DeviceModel.CreateSnapshot passes its live lists, and the ToArray copies keep the snapshot fixed
 * when the model changes afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// Immutable state of the main device model for storing it in the project.
    /// </summary>
    public sealed class DeviceModelSnapshot
    {
        public Guid UniqueId { get; }
        public IReadOnlyList<SlaveModeVariableSnapshot> VariableSnapshots { get; }
        public IReadOnlyList<IModelInfo> Differences { get; }

        public DeviceModelSnapshot(Guid uniqueId,
                                   IEnumerable<SlaveModeVariableSnapshot> variableSnapshots,
                                   IEnumerable<IModelInfo> differences)
        {
            UniqueId = uniqueId;
            // A null sequence here throws ArgumentNullException from ToArray.
            VariableSnapshots = variableSnapshots.ToArray();
            Differences = differences.ToArray();
        }
    }
}
