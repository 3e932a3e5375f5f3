/*
 * Creates and manages LoRa interface modules. The factory requires a LoraInterfaceDescription and
 * wires a module to container and model factories. The module copies the description's settings
 * into fields and properties. CreateDefaultInterface picks a slot, fixed or obtained from the
 * host, and registers an interface model together with a LoRa device model at address 1 that
 * covers the description's buffer range. CreateNodeContainer registers a given model, builds its
 * tree node, and nests a newly created device node under it. CreateModel only builds a model for a
 * device's slot using default network parameters.
 */
using System;
using System.Drawing;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Properties;
using Jalmenex.ProgrammableRelay.Series200;

namespace Jalmenex.InterfaceLora.Infrastructure.Details
{
    [Serializable]
    internal sealed class InterfaceLoraModuleFactory : IInterfaceModuleFactory
    {
        public IInterfaceModule CreateInterfaceModule(BaseInterfaceDescription interfaceDescription, IModuleInterfaceHost host)
        {
            // Arguments are evaluated left to right, so a description of the wrong type, or null,
            // throws before HasFixedSlotNumber is read. The exception message is the parameter
            // name.
            return new InterfaceLoraModule(
                interfaceDescription as LoraInterfaceDescription ?? throw new ArgumentException(nameof(interfaceDescription)),
                host,
                new InterfaceLoraContainerFactory(interfaceDescription.HasFixedSlotNumber), 
                new LoraDeviceContainerFactory(),
                new InterfaceLoraModelFactory());
        }
    }

    internal sealed class InterfaceLoraModule : IInterfaceModule
    {

        public InterfaceLoraModule(
            LoraInterfaceDescription interfaceDescription, 
            IModuleInterfaceHost host, 
            INodeContainerFactory nodeContainerFactory,
            INodeContainerFactory deviceNodeContainerFactory,
            InterfaceLoraModelFactory modelFactory)
        {
            _host = host;
            _interfaceNodeContainerFactory = nodeContainerFactory;
            _deviceNodeContainerFactory = deviceNodeContainerFactory;
            _modelFactory = modelFactory;
            _canChangeNotifyOnPowerFail = interfaceDescription.CanNotifyOnPowerLoss;
            _bufferStartAddress = interfaceDescription.BufferStartAddress;
            _bufferSize = interfaceDescription.BufferMaxSize;
            _fixedSlotNumber = interfaceDescription.FixedSlotNumber;

            CanAdd = interfaceDescription.CanAdd;
            CanRemove = interfaceDescription.CanRemove;
            ShouldAddByDefault = interfaceDescription.ShouldAddByDefault;
            HasFixedSlotNumber = interfaceDescription.HasFixedSlotNumber;
            // The public property exposes the fixed slot as a uint, while _fixedSlotNumber keeps
            // the int that TryGetSlotNumber returns.
            FixedSlotNumber = (uint)interfaceDescription.FixedSlotNumber;
        }


        /// <summary>
        /// Nothing is done here; the host passed to the constructor is used instead.
        /// </summary>
        public void Initialize(IModuleHost host) { }

        public INodeContainer CreateNodeContainer(IModelInfo model)
        {
            var variableCollectionController = _host.GetVariableCollectionController();
            // The interface is registered before its container is built, and its device model is
            // registered afterwards.
            variableCollectionController.AddInterfaceInfo(model);

            var interfaceNodeContainer = _interfaceNodeContainerFactory.CreateNodeContainer(model, _host);

            // The device range is built from the description's buffer start and maximum size. For
            // example, start 100 and size 50 give RegisterAddressRange(100, 50).
            var deviceModel = new LoraDeviceModel(model, _deviceNodeContainerFactory, new RegisterAddressRange((uint)_bufferStartAddress, (uint)_bufferSize), DefaultDeviceAddress);
            variableCollectionController.AddDeviceInfo(deviceModel);

            // The device's own container is created only to get its tree node, which becomes a
            // child of the interface node. The interface node is then expanded so the device is
            // visible.
            var deviceNode = deviceModel.CreateNodeContainer(_host).GetTreeNode();
            var interfaceNode = interfaceNodeContainer.GetTreeNode();
            interfaceNode.Nodes.Add(deviceNode);
            interfaceNode.Expand();

            // Marking the model as modified follows every successful node creation.
            model.IsModified = true;

            return interfaceNodeContainer;
        }

        public string GetTypeName() => Resources.InterfaceType;

        public Image GetIcon() => Resources.lora;

        public bool CanAdd { get; }

        public bool CanRemove { get; }

        public bool ShouldAddByDefault { get; }

        public bool HasFixedSlotNumber { get; }

        public uint FixedSlotNumber { get; }

        public void CreateDefaultInterface()
        {
            var variableCollectionController = _host.GetVariableCollectionController();
            // The starting power-fail notification value equals the capability flag itself.
            var networkParameters = new NetParameters
            {
                NotifyOnPowerFail = _canChangeNotifyOnPowerFail
            };

            // If no slot can be obtained, the message is shown and nothing is created or
            // registered.
            if (!TryGetSlotNumber(out var slotNumber, out var message))
            {
                _host.ShowMessage(message, System.Windows.Forms.MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                return;
            }

            var interfaceModel = _modelFactory.CreateModel(slotNumber, _canChangeNotifyOnPowerFail, _interfaceNodeContainerFactory, networkParameters);
            variableCollectionController.AddInterfaceInfo(interfaceModel);
            
            var deviceModel = new LoraDeviceModel
            (
                interfaceModel, 
                _deviceNodeContainerFactory, 
                new RegisterAddressRange((uint)_bufferStartAddress, (uint)_bufferSize), 
                DefaultDeviceAddress
            );
            variableCollectionController.AddDeviceInfo(deviceModel);
        }

        public IModelInfo CreateModel(DeviceInfo deviceInfo)
        {
            // Unlike CreateDefaultInterface, this path uses default NetParameters, creates no
            // device model, and registers nothing.
            var networkParameters = new NetParameters();

            return _modelFactory.CreateModel(deviceInfo.SlotNumber, _canChangeNotifyOnPowerFail, _interfaceNodeContainerFactory, networkParameters);
        }

        /// <summary>
        /// A fixed slot always succeeds with an empty message. Otherwise the host's free-slot
        /// result decides: its value is cast to int even on failure, and the message is the first
        /// error or empty.
        /// </summary>
        private bool TryGetSlotNumber(out int slotNumber, out string message)
        {
            if (HasFixedSlotNumber)
            {
                slotNumber = _fixedSlotNumber;
                message = string.Empty;

                return true;
            }
                
            var result = _host.GetFreeSlotNumber();
            slotNumber = (int)result.Value;
            message = result.Errors.FirstOrDefault() ?? string.Empty;
            
            return result.IsSuccess;
        }

        /// <summary>
        /// Both device-creation paths place the single LoRa device at this address.
        /// </summary>
        private const uint DefaultDeviceAddress = 1;

        private readonly int _fixedSlotNumber;
        private readonly bool _canChangeNotifyOnPowerFail;
        private readonly int _bufferStartAddress;
        private readonly int _bufferSize;
        private readonly IModuleInterfaceHost _host;
        private readonly INodeContainerFactory _interfaceNodeContainerFactory;
        private readonly INodeContainerFactory _deviceNodeContainerFactory;
        private readonly InterfaceLoraModelFactory _modelFactory;
    }
}
