/*
 * Stores one LoRa variable as plain values and rebuilds it. On the way out, the enum-typed Type,
 * ReadFunction and WriteFunction become ints, and on the way back they are cast to their enums
 * again. The read and write functions use the Rs485 enum types.
 */
using System;
using Jalmenex.InterfaceLora.Domain.Snapshots;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
    public sealed class LoraVariableStoreModel
    {
        public string Name { get; init; }
        public uint Register { get; init; }
        public string Comment { get; init; }
        public int ReadFunction { get; init; }
        public int WriteFunction { get; init; }
        public Guid VariableId { get; init; }
        public int Type { get; init; }
        public int RegisterCount { get; init; }
        public Guid CommandVariableId { get; init; }
        public Guid StatusVariableId { get; init; }
        public bool WriteOnChange { get; init; }

        /// <summary>
        /// Enums are stored as their underlying integers. Renumbering a member of VariableType,
        /// Rs485ReadFunction or Rs485WriteFunction would therefore change the meaning of records
        /// that are already stored.
        /// </summary>
        internal static LoraVariableStoreModel From(LoraVariableSnapshot snapshot) =>
            new ()
            {
                Comment = snapshot.Comment,
                Name = snapshot.Name,
                Register = snapshot.Register,
                RegisterCount = snapshot.RegisterCount,
                Type = (int) snapshot.Type,
                ReadFunction = (int) snapshot.ReadFunction,
                WriteFunction = (int) snapshot.WriteFunction,
                VariableId = snapshot.VariableId,
                CommandVariableId = snapshot.CommandVariableId,
                StatusVariableId = snapshot.StatusVariableId,
                WriteOnChange = snapshot.WriteOnChange
            };

        /// <summary>
        /// Casting an int to an enum is never range-checked. A stored number with no matching
        /// member comes back as an unnamed enum value instead of failing: for example, a
        /// ReadFunction of 999 yields (Rs485ReadFunction)999.
        /// </summary>
        internal LoraVariableSnapshot CreateSnapshot() =>
            new (Name,
                Register,
                Comment,
                (Rs485ReadFunction) ReadFunction,
                (Rs485WriteFunction) WriteFunction,
                VariableId,
                (VariableType) Type,
                RegisterCount,
                CommandVariableId,
                StatusVariableId,
                WriteOnChange);
    }
}
