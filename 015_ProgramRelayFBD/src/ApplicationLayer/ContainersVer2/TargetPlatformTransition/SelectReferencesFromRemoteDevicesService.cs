/*
 * Finds the variable references that point at the given Modbus devices or at their remote
 * variables. Targets are built once up front: the RemoteVariableModel variables of all devices
 * become VariableAsCommandTarget, and RemoteSlaveDeviceModel devices become SlaveDeviceTarget.
 * Every reference of every variable is then tested with EqualsTarget against both sets. A
 * reference is added once, even if it matches several targets.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;
using ProgramRelayFBD.DomainLayer.TargetPlatformTransition;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.TargetPlatformTransition
{
    internal sealed class SelectReferencesFromRemoteDevicesService : ISelectReferencesFromRemoteDevicesService
    {
        private readonly IVariableManager _variableManager;

        public SelectReferencesFromRemoteDevicesService(IVariableManager variableManager)
        {
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
        }

        public IEnumerable<BaseReferenceToVariableDescriptor> SelectReferencesFrom(IEnumerable<IModbusDevice> devices)
        {
            // The device sequence is turned into a list because it is walked twice, once for
            // variables and once for slave devices.
            var devicesToCheck = devices.ToList();
            var variables = _variableManager.GetVariables().ToArray();
            var referencesFromRemoteDevices = new List<BaseReferenceToVariableDescriptor>();

            var deviceVariablesAsTarget = devicesToCheck
                .SelectMany(device => device.GetDeviceVariables())
                .OfType<RemoteVariableModel>()
                .Select(item => new VariableAsCommandTarget(item))
                .ToArray();
            // Devices of other types can still match through their remote variables, but never as
            // a device target themselves.
            var devicesAsTarget = devicesToCheck.OfType<RemoteSlaveDeviceModel>().Select(item => new SlaveDeviceTarget(item)).ToArray();

            foreach (var variable in variables)
            {
                referencesFromRemoteDevices.AddRange(variable.GetReferences().Where(reference =>
                    deviceVariablesAsTarget.Any(reference.EqualsTarget)
                    || devicesAsTarget.Any(reference.EqualsTarget)));
            }

            return referencesFromRemoteDevices;
        }
    }
}
