/*
 * Immutable record of a slave-mode variable's id, name, register, comment, data type and owner
 * device id, written by SlaveModeVariableModel.CreateSnapshot and read back by its snapshot
 * constructor.
 */
using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    public sealed class SlaveModeVariableSnapshot
    {
        public Guid UniqueId { get; }
        public string Name { get; }
        public uint Register { get; }
        public string Comment { get; }
        public VariableType DataType { get; }
        /// <summary>
        /// A default Guid here means no owning device, and the model raises no device lookup event
        /// for it.
        /// </summary>
        public Guid OwnerDeviceId { get; }

        public SlaveModeVariableSnapshot(Guid uniqueId,
                                         string name,
                                         uint register,
                                         string comment,
                                         VariableType dataType,
                                         Guid ownerDeviceId)
        {
            UniqueId = uniqueId;
            Name = name;
            Register = register;
            Comment = comment;
            DataType = dataType;
            OwnerDeviceId = ownerDeviceId;
             
        }
    }
}
