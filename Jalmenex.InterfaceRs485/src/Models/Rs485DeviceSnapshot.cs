using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Saved state of a device on an RS-485 network. Like the devices of an interface snapshot,
    /// the variables are the models themselves; each is saved through its own snapshot.
    /// </summary>
    public sealed class Rs485DeviceSnapshot
    {
        public Rs485DeviceSnapshot(Guid uniqueId, uint version, string name, Rs485Mode mode, uint address,
            string comment, bool isElderRegForward, bool isElderByteForward, IEnumerable<Rs485VariableModel> variables)
        {
            UniqueId = uniqueId;
            Version = version;
            Name = name;
            Mode = mode;
            Address = address;
            Comment = comment;
            IsElderRegForward = isElderRegForward;
            IsElderByteForward = isElderByteForward;
            Variables = variables.ToList();
        }

        public Guid UniqueId { get; }

        /// <summary>
        /// 1 for the device model of old projects, 2 for the current one.
        /// </summary>
        public uint Version { get; }

        public string Name { get; }

        /// <summary>
        /// Whether the relay polls the device or the device polls the relay.
        /// </summary>
        public Rs485Mode Mode { get; }

        public uint Address { get; }

        public string Comment { get; }

        public bool IsElderRegForward { get; }

        public bool IsElderByteForward { get; }

        public IReadOnlyList<Rs485VariableModel> Variables { get; }
    }
}
