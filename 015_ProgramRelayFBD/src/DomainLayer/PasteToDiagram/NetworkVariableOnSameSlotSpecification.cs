/*
 * Accepts any variable that is not a network variable. A network variable is accepted only when an
 * RS-485 device option with a non-default Mode has the same slot number as the variable's device
 * model.
 */
using System;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;

namespace ProgramRelayFBD.DomainLayer.PasteToDiagram
{
    internal sealed class NetworkVariableOnSameSlotSpecification : ISpecification<BaseVariableInfo>
    {
        private readonly INetworkDevicesInfo _devicesInfo;

        public NetworkVariableOnSameSlotSpecification(INetworkDevicesInfo devicesInfo)
        {
            _devicesInfo = devicesInfo ?? throw new ArgumentNullException(nameof(devicesInfo));
        }

        public bool IsSatisfied(BaseVariableInfo variable)
        {
            if (!(variable is NetworkVariableInfo networkVariable))
            {
                return true;
            }

            // For example, a variable on slot 2 passes only if an option with slot 2 and a set
            // Mode exists. Options left at the default Mode are ignored, and an empty list rejects
            // every network variable.
            int currentModelSlot = networkVariable.VariableModel.DeviceModelInfo.GetSlotNumber();
            return _devicesInfo.GetDeviceOptions<Jalmenex.ExternalInterfaces.Interfaces.IRs485DeviceInfo>()
                .Where(d => d.Mode != default)
                .Any(d => d.GetSlotNumber() == currentModelSlot);
        }
    }
}
