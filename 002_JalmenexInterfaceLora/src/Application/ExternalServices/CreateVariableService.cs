/*
 * Builds new LoRa variable models of a requested type, not yet added anywhere, taking the register
 * address from the first free slot in the address pool. Create also generates a read-mode name and
 * fails when the pool is exhausted. CreateEmpty leaves the name null and never fails.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.ProgrammableRelay;
using ExtendedProperties = Jalmenex.ExternalInterfaces.Properties;

namespace Jalmenex.InterfaceLora.Application.ExternalServices
{
    internal class CreateVariableService
    {
        private readonly LoraDeviceModel _device;
        private readonly RegisterAddressPool _registerAddressPool;
        private readonly VariableNameGenerator _variableNameGenerator;

        public CreateVariableService(LoraDeviceModel device,
            RegisterAddressPool registerAddressPool,
            VariableNameGenerator variableNameGenerator)
        {
            _device = device;
            _registerAddressPool = registerAddressPool;
            _variableNameGenerator = variableNameGenerator;
        }

        public Result<IModbusDeviceVariable> Create(VariableType type)
        {
            // Returns Failure with the AddressRangeExhaused resource text when no address is free,
            // before any name is generated.
            if (!_registerAddressPool.TryGetFirstAvailableAddress(_device, out uint newVariableAddress))
                return Result<IModbusDeviceVariable>.Failure(ExtendedProperties.Resources.AddressRangeExhaused);

            string newVariableName = _variableNameGenerator.Generate(VariableMode.Read, _device);

            IModbusDeviceVariable model = new LoraVariableModel(newVariableName, newVariableAddress, _device) { Type = type };
            return Result<IModbusDeviceVariable>.Success(model);
        }

        public Result<IModbusDeviceVariable> CreateEmpty(VariableType type)
        {
            // With no free address, the model falls back to the last address of the device's
            // register range, so this method always returns Success.
            if (!_registerAddressPool.TryGetFirstAvailableAddress(_device, out uint newVariableAddress))
                newVariableAddress = _device.RegisterAddressRange.EndAddress;

            IModbusDeviceVariable model = new LoraVariableModel(null, newVariableAddress, _device) { Type = type };
            return Result<IModbusDeviceVariable>.Success(model);
        }
    }
}
