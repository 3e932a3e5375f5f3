using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.InterfaceLora.Application;
using Jalmenex.InterfaceLora.Application.Commands;
using Jalmenex.InterfaceLora.Application.ExternalServices;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Domain.Validation;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters
{
    /// <summary>
    /// Serves the host's variable table of the LoRa device: new and copied variables get free
    /// names and registers of this device, and a read or write function switched in the table
    /// switches the variable's mode.
    /// </summary>
    public sealed class LoraDevicePresenterFacade : IModbusDevicePresenterFacade
    {
        private readonly LoraDeviceModel _device;
        private readonly RegisterAddressPool _registerAddressPool;
        private readonly CreateVariableService _createVariableService;
        private readonly DuplicateVariableService _duplicateVariableService;
        private readonly ChangeVariableModeService _changeVariableModeService;

        public LoraDevicePresenterFacade(IModbusDevice device)
        {
            _device = device as LoraDeviceModel ?? throw new ArgumentException(nameof(device));
            _registerAddressPool = new RegisterAddressPool();
            var variableNameGenerator = new VariableNameGenerator();
            _createVariableService = new CreateVariableService(_device, _registerAddressPool, variableNameGenerator);
            _duplicateVariableService = new DuplicateVariableService(_device, _registerAddressPool, variableNameGenerator);
            _changeVariableModeService = new ChangeVariableModeService(_device, variableNameGenerator);
        }

        /// <summary>
        /// Without a name the variable is the table's empty new row and always succeeds; with a
        /// name it fails when no register is free.
        /// </summary>
        public Result<IModbusDeviceVariable> CreateVariable(string name, VariableType type)
        {
            if (name is null)
            {
                return _createVariableService.CreateEmpty(type);
            }

            var result = _createVariableService.Create(type);
            if (result.IsSuccess)
                result.Value.Name = name;
            return result;
        }

        public Result<IModbusDeviceVariable> DuplicateVariable(IModbusDeviceVariable variable)
        {
            return _duplicateVariableService.DuplicateVariable(variable);
        }

        public void HandleReadFunctionChanged(Guid variableId, Rs485ReadFunction readFunction)
        {
            var mode = readFunction != Rs485ReadFunction.NoFunction ? VariableMode.Read : VariableMode.Write;
            _changeVariableModeService.Change(new ChangeVariableModeCommand(variableId, mode));
        }

        public void HandleWriteFunctionChanged(Guid variableId, Rs485WriteFunction writeFunction)
        {
            var mode = writeFunction != Rs485WriteFunction.NoFunction ? VariableMode.Write : VariableMode.Read;
            _changeVariableModeService.Change(new ChangeVariableModeCommand(variableId, mode));
        }

        /// <summary>
        /// An address must keep the whole variable inside the buffer; the registers of a variable
        /// must not overlap those of another variable of the same mode.
        /// </summary>
        public ValidationResult ValidateParameter(IModbusDeviceVariable variable, object value,
            ModbusVariableValidatingParameter parameter)
        {
            return parameter switch
            {
                ModbusVariableValidatingParameter.VariableAddress =>
                    new RegisterRangeValidator(_device).Validate(value, variable),
                ModbusVariableValidatingParameter.RegistersCount =>
                    new RegisterIntersectionValidator().IsValid((LoraVariableModel)variable, _device),
                _ => ValidationResult.Success
            };
        }

        public bool TryGetNextFreeAddress(out uint address)
        {
            return _registerAddressPool.TryGetFirstAvailableAddress(_device, out address);
        }
    }
}
