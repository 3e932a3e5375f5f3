/*
 * Looks up Modbus device variables by their Guid. All variables of every Modbus device in the
 * project settings are loaded into a dictionary once, at construction. A lookup that misses
 * rescans the current devices and caches the variable if it has since appeared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.DeviceInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class ModbusVariableRepository : IModbusVariableRepository
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly Dictionary<Guid, IModbusDeviceVariable> _variables;

        internal ModbusVariableRepository(IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo;
            // ToDictionary throws if two variables share a VariableId, so ids must be unique
            // across all devices.
            _variables = GetModbusVariables().ToDictionary(item => item.VariableId);
        }

        public IModbusDeviceVariable GetByUniqueId(Guid variableModelUId)
        {
            if (_variables.TryGetValue(variableModelUId, out IModbusDeviceVariable variable)) return variable;
            
            // A miss is not cached, so repeated lookups of an unknown id rescan every device each
            // time.
            IModbusDeviceVariable variableForAdd = GetModbusVariables().FirstOrDefault(item => item.VariableId.Equals(variableModelUId));
            if (variableForAdd != null)
                _variables.Add(variableForAdd.VariableId, variableForAdd);

            return variableForAdd;
        }

        private IEnumerable<IModbusDeviceVariable> GetModbusVariables()
        {
            return _projectSettingsModelRepo.GetAllModbusDevices()
                .SelectMany(item => item.GetDeviceVariables());
        }
    }
}
