/*
 * Converts a LoRa device snapshot into a flat store record and back, passing each of its variables
 * through LoraVariableStoreModel in both directions. From and CreateSnapshot mirror each other
 * field for field, so a field added to one must also be added to the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.InterfaceLora.Domain.Snapshots;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
    public sealed class LoraDeviceStoreModel
    {
        public Guid UniqueId { get; init; }
        public uint PollingTime { get; init; }
        public uint Timeout { get; init; }
        public uint Attempts { get; init; }
        public uint Address { get; init; }
        public IReadOnlyCollection<LoraVariableStoreModel> Variables { get; init; }
        public Guid StatusVariableId { get; init; }

        /// <summary>
        /// Variables is turned into a List straight away, so the record holds its own list of new
        /// store models rather than a lazy query. A null snapshot or null Variables throws here.
        /// </summary>
        internal static LoraDeviceStoreModel From(LoraDeviceSnapshot snapshot) =>
            new ()
            {
                UniqueId = snapshot.UniqueId,
                PollingTime = snapshot.PollingTime,
                Timeout = snapshot.Timeout,
                Attempts = snapshot.Attempts,
                Address = snapshot.Address,
                Variables = snapshot.Variables.Select(LoraVariableStoreModel.From).ToList(),
                StatusVariableId = snapshot.StatusVariableId
            };

        /// <summary>
        /// The arguments are positional, so their order must match the snapshot constructor's
        /// parameters. Variables must not be null, or Select throws.
        /// </summary>
        internal LoraDeviceSnapshot CreateSnapshot() =>
            new (UniqueId,
                PollingTime,
                Timeout,
                Attempts,
                Address,
                this.Variables.Select(item => item.CreateSnapshot()).ToArray(),
                StatusVariableId);
    }
}
