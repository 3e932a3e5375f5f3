/*
 * Provides an interface module for the device settings that creates no node container and no
 * default interface. Its properties have no setters, so CanAdd, CanRemove, ShouldAddByDefault and
 * HasFixedSlotNumber are always false, and FixedSlotNumber is always 0.
 */
using System;
using System.Drawing;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.DeviceSettings
{
    /// <summary>
    /// Only CreateNodeContainer, CreateDefaultInterface and the properties can be called.
    /// Initialize, CreateModel, GetTypeName and GetIcon throw NotSupportedException.
    /// </summary>
    internal sealed class InterfacesModule : Jalmenex.ExternalInterfaces.Interfaces.IInterfaceModule
    {
        public InterfacesModule(FormPresenter formPresenter)
        {
            _formPresenter = formPresenter;
            _getNextNetworkAddressService = new GetNextNetworkAddressService();
        }


        public void Initialize(Jalmenex.ExternalInterfaces.Interfaces.IModuleHost host) => throw new NotSupportedException();
        /// <summary>
        /// Callers receive null for every model, so they must handle a missing container.
        /// </summary>
        public Jalmenex.ExternalInterfaces.Interfaces.INodeContainer CreateNodeContainer(Jalmenex.ExternalInterfaces.IModelInfo model) => null;
        public Jalmenex.ExternalInterfaces.IModelInfo CreateModel(Jalmenex.ExternalInterfaces.BoundaryObjects.DeviceInfo deviceInfo) => throw new NotSupportedException();
        public string GetTypeName() => throw new NotSupportedException();
        public Image GetIcon() => throw new NotSupportedException();
        public bool CanAdd { get; }
        public bool CanRemove { get; }
        public bool ShouldAddByDefault { get; }
        public bool HasFixedSlotNumber { get; }
        public uint FixedSlotNumber { get; }

        /// <summary>
        /// Intentionally empty: calling this has no effect.
        /// </summary>
        public void CreateDefaultInterface()
        {
        }

        private readonly FormPresenter _formPresenter;
        private readonly IGetNextNetworkAddressService _getNextNetworkAddressService;
    }
}
