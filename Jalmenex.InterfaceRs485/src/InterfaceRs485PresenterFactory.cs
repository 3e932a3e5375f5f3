using System;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.InterfaceRs485.InfrastructureLayer.Adapters;
using Jalmenex.InterfaceRs485.Models;

namespace Jalmenex.InterfaceRs485
{
    /// <summary>
    /// Makes the node of an RS-485 interface in the device settings tree; its context menu adds a
    /// device to the network.
    /// </summary>
    public sealed class InterfaceRs485PresenterFactory : INodeContainerFactory
    {
        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host)
        {
            var interfaceModel = model as BaseInterfaceRs485Model ?? throw new ArgumentException(nameof(model));
            var container = new SettingsNodeContainer(interfaceModel, host, () => $"RS-485 (слот {interfaceModel.SlotNumber})");
            if (host is IModuleInterfaceHost interfaceHost)
            {
                var addDevice = new NCommand(new NCommandProperties { Text = "Добавить устройство" });
                addDevice.Click += (_, _) => AddDevice(interfaceModel, interfaceHost, container.GetTreeNode());
                ((TreeNodeEx)container.GetTreeNode()).ContextCommands.Add(addDevice);
            }
            return container;
        }

        /// <summary>
        /// The new device takes the address after the last one of the network. When the relay is
        /// the master it is a slave that the relay polls; otherwise it is the master that polls
        /// the relay.
        /// </summary>
        private static void AddDevice(BaseInterfaceRs485Model interfaceModel, IModuleInterfaceHost host, NTreeNode interfaceNode)
        {
            var address = interfaceModel.GetModelChildren().OfType<BaseRs485DeviceModel>().Select(item => item.Address).DefaultIfEmpty(0u).Max() + 1;
            var mode = interfaceModel.Mode == Rs485Mode.Master ? Rs485Mode.Slave : Rs485Mode.Master;
            var device = new Rs485DeviceModel(new Rs485DeviceSnapshot(Guid.NewGuid(), 2, "Устройство", mode, address,
                string.Empty, false, false, Enumerable.Empty<Rs485VariableModel>()), new Rs485DevicePresenterFactory());
            device.SetInterface(interfaceModel);
            host.GetVariableCollectionController().AddDeviceInfo(device);
            interfaceModel.IsModified = true;
            interfaceNode.Nodes.Add(device.CreateNodeContainer(host).GetTreeNode());
            interfaceNode.Expand();
        }
    }
}
