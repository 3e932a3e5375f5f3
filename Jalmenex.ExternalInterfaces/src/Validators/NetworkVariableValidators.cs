/*
 * Five chain links that each check one parameter of a network variable, picked by the request's
 * Parameter, plus a helper that turns cell or property values into numbers. A Register request is
 * taken by both the address link and the range link, so a chain holding both checks the value
 * against 0..65535 and against the register ranges, and stops at the first failure. Numeric checks
 * all go through ValidatorValues.TryGetNumber, so strings, integers of any type and negatives are
 * handled the same way. The function links accept only a value of their enum type that the manager
 * lists for the variable's type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces.Validators
{
    /// <summary>
    /// Адрес регистра переменной сети: число от 0 до 65535.
    /// </summary>
    public sealed class NetworkVariableAddressValidator : BaseValidator<IRs485VariableInfo>
    {
        public NetworkVariableAddressValidator(BaseValidator<IRs485VariableInfo> successor = null) : base(successor)
        {
        }

        /// <summary>
        /// Both Register and VariableAddress requests are checked here; for Register the range link
        /// can check the same value again.
        /// </summary>
        protected override bool CanValidate(Rs485Request request) =>
            request.Parameter == Rs485ValidatingParameter.Register || request.Parameter == Rs485ValidatingParameter.VariableAddress;

        protected override bool Validate(object value, IRs485VariableInfo model, Rs485Request request, out string errorMessage)
        {
            // The out parameter must be set on every path, so the message is set before the check;
            // the base class passes it on only when the check fails.
            errorMessage = $"Адрес регистра должен быть от 0 до {ushort.MaxValue}";
            // A negative or non-numeric value already fails in TryGetNumber; e.g. 70000 parses but
            // fails, 65535 passes.
            return ValidatorValues.TryGetNumber(value, out var register) && register <= ushort.MaxValue;
        }
    }

    /// <summary>
    /// Номер бита переменной в регистре: от 0 до 15; значение запроса, регистр, не проверяется.
    /// </summary>
    public sealed class NetworkVariableBitValidator : BaseValidator<IRs485VariableInfo>
    {
        public NetworkVariableBitValidator(BaseValidator<IRs485VariableInfo> successor = null) : base(successor)
        {
        }

        protected override bool CanValidate(Rs485Request request) => request.Parameter == Rs485ValidatingParameter.Bit;

        protected override bool Validate(object value, IRs485VariableInfo model, Rs485Request request, out string errorMessage)
        {
            errorMessage = "Номер бита должен быть от 0 до 15";
            // Only the model's Bit is read, so a null model fails; e.g. Bit 15 passes, 16 fails.
            return model != null && model.Bit <= 15;
        }
    }

    /// <summary>
    /// Все регистры переменной, начиная с заданного, лежат в одной из областей регистров.
    /// </summary>
    public sealed class ModbusRegisterRangeValidator : BaseValidator<IRs485VariableInfo>
    {
        private readonly IReadOnlyList<ModbusRegisterRange> _ranges;

        public ModbusRegisterRangeValidator(IReadOnlyList<ModbusRegisterRange> ranges, BaseValidator<IRs485VariableInfo> successor = null) : base(successor)
        {
            _ranges = ranges ?? throw new ArgumentNullException(nameof(ranges));
        }

        protected override bool CanValidate(Rs485Request request) => request.Parameter == Rs485ValidatingParameter.Register;

        protected override bool Validate(object value, IRs485VariableInfo model, Rs485Request request, out string errorMessage)
        {
            errorMessage = "Регистры переменной выходят за допустимые адреса";
            if (!ValidatorValues.TryGetNumber(value, out var register))
                return false;
            // Index of the variable's last register; a null model or a count below 1 counts as one
            // register. E.g. register 100 with 2 registers gives last 101.
            var last = register + (ulong)Math.Max(model?.GetRegisterCount() ?? 1, 1) - 1;
            // Passes when one range holds both the first and the last register: with Start 100 and
            // Length 2 the example passes (101 < 102), with Length 1 it fails. An empty list of
            // ranges rejects every value.
            return _ranges.Any(range => register >= (ulong)range.Start && last < (ulong)range.Start + (ulong)range.Length);
        }
    }

    /// <summary>
    /// Функция чтения годится для типа переменной.
    /// </summary>
    public sealed class NetworkVariableReadFunctionValidator : BaseValidator<IRs485VariableInfo>
    {
        private readonly NetworkVariableFunctionManager _functionManager;

        public NetworkVariableReadFunctionValidator(NetworkVariableFunctionManager functionManager, BaseValidator<IRs485VariableInfo> successor = null) : base(successor)
        {
            _functionManager = functionManager ?? throw new ArgumentNullException(nameof(functionManager));
        }

        protected override bool CanValidate(Rs485Request request) => request.Parameter == Rs485ValidatingParameter.ReadFunction;

        protected override bool Validate(object value, IRs485VariableInfo model, Rs485Request request, out string errorMessage)
        {
            errorMessage = "Функция чтения не подходит к типу переменной";
            // Only a value of type Rs485ReadFunction can pass, and only when the manager lists it
            // for model.Type; a number or a string fails.
            return value is Rs485ReadFunction function && _functionManager.GetReadFunctions(model.Type).Contains(function);
        }
    }

    /// <summary>
    /// Функция записи годится для типа переменной.
    /// </summary>
    public sealed class NetworkVariableWriteFunctionValidator : BaseValidator<IRs485VariableInfo>
    {
        private readonly NetworkVariableFunctionManager _functionManager;

        public NetworkVariableWriteFunctionValidator(NetworkVariableFunctionManager functionManager, BaseValidator<IRs485VariableInfo> successor = null) : base(successor)
        {
            _functionManager = functionManager ?? throw new ArgumentNullException(nameof(functionManager));
        }

        protected override bool CanValidate(Rs485Request request) => request.Parameter == Rs485ValidatingParameter.WriteFunction;

        protected override bool Validate(object value, IRs485VariableInfo model, Rs485Request request, out string errorMessage)
        {
            errorMessage = "Функция записи не подходит к типу переменной";
            // As for reading: only an Rs485WriteFunction that the manager lists for model.Type
            // passes.
            return value is Rs485WriteFunction function && _functionManager.GetWriteFunctions(model.Type).Contains(function);
        }
    }

    internal static class ValidatorValues
    {
        /// <summary>
        /// Число из значения ячейки или свойства: целое любого типа или его текст.
        /// </summary>
        public static bool TryGetNumber(object value, out ulong number)
        {
            number = 0;
            switch (value)
            {
                case null:
                    return false;
                case string text:
                    // Whitespace around the text is ignored and the invariant culture is used, so
                    // " 42 " gives 42; a minus sign on a non-zero number or a value beyond the
                    // ulong range fails the parse.
                    return ulong.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
                case IConvertible convertible:
                    try
                    {
                        // The conversion goes through long, so a ulong above long.MaxValue throws
                        // OverflowException and fails; a double is rounded, e.g. 3.7 gives 4.
                        var signed = convertible.ToInt64(CultureInfo.InvariantCulture);
                        number = (ulong)signed;
                        // For a negative input the cast wraps, e.g. -1 becomes
                        // 18446744073709551615, and false is returned so callers ignore it.
                        return signed >= 0;
                    }
                    catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                    {
                        // Values whose conversion throws one of these, such as a DateTime, give
                        // false here instead of an exception.
                        return false;
                    }
                default:
                    // Other objects are not IConvertible and have no number.
                    return false;
            }
        }
    }
}
