using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.InterfaceRs485.Models;
using Jalmenex.ProgrammableRelay.ModbusDefinitions;
using Jalmenex.ProgrammableRelay.Series200;

namespace Jalmenex.InterfaceRs485
{
    /// <summary>
    /// Модуль интерфейса RS-485: создает модели интерфейса для слотов прибора и узлы дерева
    /// настроек, которые их показывают. Устройства сети добавляются в модель потом.
    /// </summary>
    internal sealed class InterfaceRs485Module : IInterfaceModule
    {
        private const uint DefaultTimeout = 1000;

        private readonly IModuleInterfaceHost _host;
        private readonly INodeContainerFactory _nodeContainerFactory;

        public InterfaceRs485Module(Rs485InterfaceDescription interfaceDescription, IModuleInterfaceHost host,
            INodeContainerFactory nodeContainerFactory)
        {
            _host = host;
            _nodeContainerFactory = nodeContainerFactory;
            CanAdd = interfaceDescription.CanAdd;
            CanRemove = interfaceDescription.CanRemove;
            ShouldAddByDefault = interfaceDescription.ShouldAddByDefault;
            HasFixedSlotNumber = interfaceDescription.HasFixedSlotNumber;
            FixedSlotNumber = (uint)interfaceDescription.FixedSlotNumber;
        }

        public bool CanAdd { get; }

        public bool CanRemove { get; }

        public bool ShouldAddByDefault { get; }

        public bool HasFixedSlotNumber { get; }

        public uint FixedSlotNumber { get; }

        public void Initialize(IModuleHost host) { }

        /// <summary>
        /// A new interface in the given slot with no devices: the relay polls the network at
        /// 9600 bit/s, 8 data bits, no parity, one stop bit.
        /// </summary>
        public IModelInfo CreateModel(DeviceInfo deviceInfo)
        {
            return new InterfaceRs485Model(
                new Rs485InterfaceSnapshot(Guid.NewGuid(), 2, Enumerable.Empty<IModelInfo>(), string.Empty, string.Empty,
                    (uint)deviceInfo.SlotNumber, Rs485Mode.Master, Rs485Protocol.Madm, Rs485Speed.Bps9600,
                    Rs485StopBitsCount.One, Rs485Parity.None, Rs485DataBits.Eight, DefaultTimeout, true),
                _nodeContainerFactory);
        }

        /// <summary>
        /// The interface joins the project's settings before its node is made.
        /// </summary>
        public INodeContainer CreateNodeContainer(IModelInfo model)
        {
            _host.GetVariableCollectionController().AddInterfaceInfo(model);
            return _nodeContainerFactory.CreateNodeContainer(model, _host);
        }

        public string GetTypeName() => "RS-485";

        public Image GetIcon() => null;

        /// <summary>
        /// Only an interface that the description adds by default joins a new project: in its
        /// fixed slot, or in the host's first free one. Without a free slot the host tells why.
        /// </summary>
        public void CreateDefaultInterface()
        {
            if (!ShouldAddByDefault)
                return;

            var slotNumber = FixedSlotNumber;
            if (!HasFixedSlotNumber)
            {
                var freeSlot = _host.GetFreeSlotNumber();
                if (!freeSlot.IsSuccess)
                {
                    _host.ShowMessage(freeSlot.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                    return;
                }

                slotNumber = freeSlot.Value;
            }

            _host.GetVariableCollectionController().AddInterfaceInfo(CreateModel(new DeviceInfo((int)slotNumber)));
        }
    }
}
