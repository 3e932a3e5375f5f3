using System;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.InterfaceRs485.InfrastructureLayer.Adapters;
using Jalmenex.InterfaceRs485.Models;

namespace Jalmenex.InterfaceRs485
{
    /// <summary>
    /// Makes the node of an RS-485 interface in the device settings tree.
    /// </summary>
    public sealed class InterfaceRs485PresenterFactory : INodeContainerFactory
    {
        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host)
        {
            var interfaceModel = model as BaseInterfaceRs485Model ?? throw new ArgumentException(nameof(model));
            return new SettingsNodeContainer(interfaceModel, host, () => $"RS-485 (слот {interfaceModel.SlotNumber})");
        }
    }
}
