using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;
using Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures;
using Jalmenex.ProgrammableRelay.ModbusDefinitions;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Интерфейс RS-485 реле в одном из слотов, его настройки и устройства его сети. Устройства
    /// хранятся среди дочерних моделей, куда их добавляет и хост.
    /// </summary>
    public abstract class BaseInterfaceRs485Model : IModelInfo, IModbusProtocolInterfaceInfo, IRs485InterfaceInfo
    {
        private readonly INodeContainerFactory _nodeContainerFactory;
        private readonly List<IModelInfo> _children;

        protected BaseInterfaceRs485Model(Rs485InterfaceSnapshot snapshot, INodeContainerFactory nodeContainerFactory)
        {
            if (snapshot == null)
                throw new ArgumentNullException(nameof(snapshot));

            _nodeContainerFactory = nodeContainerFactory ?? throw new ArgumentNullException(nameof(nodeContainerFactory));
            UniqueId = snapshot.UniqueId;
            Description = snapshot.Description;
            Comment = snapshot.Comment;
            SlotNumber = (int)snapshot.SlotNumber;
            Mode = snapshot.Rs485Mode;
            Protocol = snapshot.Protocol;
            Speed = snapshot.Speed;
            StopBitCount = snapshot.StopBitCount;
            Parity = snapshot.Parity;
            DataBits = snapshot.DataBits;
            Timeout = snapshot.Timeout;
            IsModified = snapshot.IsModified;
            _children = snapshot.Devices.ToList();
            foreach (var device in _children.OfType<BaseRs485DeviceModel>())
            {
                device.SetInterface(this);
            }
        }

        public Guid UniqueId { get; }

        public string Description { get; set; }

        public string Comment { get; set; }

        public int SlotNumber { get; set; }

        /// <summary>
        /// Whether the relay polls the devices of the network or answers them.
        /// </summary>
        public Rs485Mode Mode { get; set; }

        public Rs485Protocol Protocol { get; set; }

        public Rs485Speed Speed { get; set; }

        public Rs485StopBitsCount StopBitCount { get; set; }

        public Rs485Parity Parity { get; set; }

        public Rs485DataBits DataBits { get; set; }

        /// <summary>
        /// Time the relay waits for an answer, in milliseconds.
        /// </summary>
        public uint Timeout { get; set; }

        /// <summary>
        /// Version of the saved form, told apart when a project is loaded.
        /// </summary>
        protected abstract uint Version { get; }

        public InterfaceType InterfaceType => InterfaceType.Rs485;

        public ModbusMode ModbusMode => Mode == Rs485Mode.Master ? ModbusMode.Master : ModbusMode.Slave;

        public bool IsModified { get; set; }

        public IModelInfo ParentModelInfo => null;

        public IEnumerable<IModbusDeviceInfo> GetDeviceInfos() => _children.OfType<IModbusDeviceInfo>();

        public Rs485InterfaceSnapshot CreateSnapshot()
        {
            return new Rs485InterfaceSnapshot(UniqueId, Version, _children.OfType<BaseRs485DeviceModel>(), Description,
                Comment, (uint)SlotNumber, Mode, Protocol, Speed, StopBitCount, Parity, DataBits, Timeout, IsModified);
        }

        public INodeContainer CreateNodeContainer(IModuleHost host) => _nodeContainerFactory.CreateNodeContainer(this, host);

        /// <summary>
        /// The settings of the interface reach the relay with the program, not as parameters.
        /// </summary>
        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
            => Enumerable.Empty<IParameter>();

        public IList<IModelInfo> GetModelChildren() => _children;
    }
}
