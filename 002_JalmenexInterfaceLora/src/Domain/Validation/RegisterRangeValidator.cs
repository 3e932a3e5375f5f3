/*
 * Checks that an entered register address parses as an unsigned number and lets all of the
 * variable's registers fit in the device range captured at construction.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.InterfaceLora.Properties;

namespace Jalmenex.InterfaceLora.Domain.Validation;

/// <summary>
/// Валидация регистров переменной на пренадлежность диапазону устройства.
/// </summary>
internal sealed class RegisterRangeValidator
{
    private readonly uint _minValue;
    private readonly uint _maxValue;

    public RegisterRangeValidator(LoraDeviceModel device)
    {
        _minValue = device.RegisterAddressRange.StartAddress;
        _maxValue = device.RegisterAddressRange.EndAddress;
    }

    public ValidationResult Validate(object value, IModbusDeviceVariable variable)
    {
        // The upper limit is lowered by the extra registers: with range 0..99, a two-register
        // variable may start at 98 at most. The error message shows that lowered limit.
        var maxValue = _maxValue - (variable.GetRegisterCount() - 1);
        if (uint.TryParse(value.ToString(), out var registerAddress) == false ||
            registerAddress < _minValue ||
            registerAddress > maxValue)
        {
            return new ValidationResult(string.Format(Resources.ValueRange, _minValue, maxValue));
        }

        return ValidationResult.Success;
    }
}
