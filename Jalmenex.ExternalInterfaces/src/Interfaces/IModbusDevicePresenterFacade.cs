using System;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// What the host's variable table asks of the module that owns a Modbus device: new and copied
    /// variables, function changes and checks of register addresses.
    /// </summary>
    public interface IModbusDevicePresenterFacade
    {
        /// <summary>
        /// A new variable of the device, not yet added to it.
        /// </summary>
        Result<IModbusDeviceVariable> CreateVariable(string name, VariableType type);

        /// <summary>
        /// A copy of the variable with a free name and register, not yet added to the device.
        /// </summary>
        Result<IModbusDeviceVariable> DuplicateVariable(IModbusDeviceVariable variable);

        void HandleReadFunctionChanged(Guid variableId, Rs485ReadFunction readFunction);

        void HandleWriteFunctionChanged(Guid variableId, Rs485WriteFunction writeFunction);

        ValidationResult ValidateParameter(IModbusDeviceVariable variable, object value, ModbusVariableValidatingParameter parameter);

        bool TryGetNextFreeAddress(out uint address);
    }
}
