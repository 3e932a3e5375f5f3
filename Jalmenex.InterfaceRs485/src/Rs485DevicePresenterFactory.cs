using System;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.InterfaceRs485.InfrastructureLayer.Adapters;
using Jalmenex.InterfaceRs485.Models;

namespace Jalmenex.InterfaceRs485
{
    /// <summary>
    /// Makes the node of a device on an RS-485 network in the device settings tree.
    /// </summary>
    public sealed class Rs485DevicePresenterFactory : INodeContainerFactory
    {
        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host)
        {
            var deviceModel = model as BaseRs485DeviceModel ?? throw new ArgumentException(nameof(model));
            return new SettingsNodeContainer(deviceModel, host, () => $"{deviceModel.Name} ({deviceModel.Address})");
        }
    }
}
