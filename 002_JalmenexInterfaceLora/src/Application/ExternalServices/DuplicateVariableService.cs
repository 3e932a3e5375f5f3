/*
 * Copies an existing device variable, giving the copy the first free register address. The copy's
 * name is the original's name with the next free index appended after a hyphen. The clone is
 * returned, not added to the device. Failure with AddressRangeExhaused is returned when the pool
 * has no free address.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.InterfaceLora.Domain;
using ExtendedProperties = Jalmenex.ExternalInterfaces.Properties;

namespace Jalmenex.InterfaceLora.Application.ExternalServices
{
    internal class DuplicateVariableService
    {
        private readonly LoraDeviceModel _device;
        private readonly RegisterAddressPool _registerAddressPool;
        private readonly VariableNameGenerator _variableNameGenerator;

        public DuplicateVariableService(LoraDeviceModel device,
            RegisterAddressPool registerAddressPool,
            VariableNameGenerator variableNameGenerator)
        {
            _device = device;
            _registerAddressPool = registerAddressPool;
            _variableNameGenerator = variableNameGenerator;
        }

        public Result<IModbusDeviceVariable> DuplicateVariable(IModbusDeviceVariable originalVariable)
        {
            if (!_registerAddressPool.TryGetFirstAvailableAddress(_device, out uint newVariableAddress))
                return Result<IModbusDeviceVariable>.Failure(ExtendedProperties.Resources.AddressRangeExhaused);

            string newVariableName = _variableNameGenerator.AddNextFreeIndexToVariableName(_device, originalVariable.Name, "-");

            // After cloning, only the register and name are overwritten; whatever else Clone
            // carries over stays as in the original.
            IModbusDeviceVariable clone = originalVariable.Clone();
            clone.Register = newVariableAddress;
            clone.Name = newVariableName;

            return Result<IModbusDeviceVariable>.Success(clone);
        }
    }
}
