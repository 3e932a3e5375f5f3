/*
 * Builds add-on hosts for a requested interface type, each sharing the main presenter given at
 * construction. Only IRs485DeviceAddOnHost is handled, and any other type throws
 * NotSupportedException.
 */
using System;

using Jalmenex.ExternalInterfaces.Interfaces;

using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Factories
{
    internal sealed class AddOnHostFactory
    {
        private readonly FormPresenter _mainPresenter;

        public AddOnHostFactory(FormPresenter mainPresenter) => _mainPresenter = mainPresenter;

        internal IAddOnHost Create(Type type)
        {
            if (type == typeof(IRs485DeviceAddOnHost))
                return new Rs485DeviceAddOnHost(_mainPresenter);
            throw new NotSupportedException(Resources.String647);
        }
    }
}
