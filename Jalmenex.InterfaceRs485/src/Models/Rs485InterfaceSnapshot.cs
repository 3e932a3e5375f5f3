using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay.ModbusDefinitions;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Saved state of an RS-485 interface with the devices on its network.
    /// </summary>
    public sealed class Rs485InterfaceSnapshot
    {
        public Rs485InterfaceSnapshot(Guid uniqueId, uint version, IEnumerable<IModelInfo> devices, string description,
            string comment, uint slotNumber, Rs485Mode rs485Mode, Rs485Protocol protocol, Rs485Speed speed,
            Rs485StopBitsCount stopBitCount, Rs485Parity parity, Rs485DataBits dataBits, uint timeout,
            bool isModified)
        {
            UniqueId = uniqueId;
            Version = version;
            Devices = devices.ToList();
            Description = description;
            Comment = comment;
            SlotNumber = slotNumber;
            Rs485Mode = rs485Mode;
            Protocol = protocol;
            Speed = speed;
            StopBitCount = stopBitCount;
            Parity = parity;
            DataBits = dataBits;
            Timeout = timeout;
            IsModified = isModified;
        }

        public Guid UniqueId { get; }

        /// <summary>
        /// 1 for the interface model of old projects, 2 for the current one.
        /// </summary>
        public uint Version { get; }

        public IReadOnlyList<IModelInfo> Devices { get; }

        public string Description { get; }

        public string Comment { get; }

        public uint SlotNumber { get; }

        public Rs485Mode Rs485Mode { get; }

        public Rs485Protocol Protocol { get; }

        public Rs485Speed Speed { get; }

        public Rs485StopBitsCount StopBitCount { get; }

        public Rs485Parity Parity { get; }

        public Rs485DataBits DataBits { get; }

        /// <summary>
        /// Time the interface waits for an answer, in milliseconds.
        /// </summary>
        public uint Timeout { get; }

        public bool IsModified { get; }
    }
}
