/*
 * Checks and converts a single value typed in while debugging a function block online.
 * FromVariable picks a typed instance and its allowed range from the variable type, and for DWord
 * it narrows the range when the element is an ElementNetWriting. Setting Value runs the two
 * validation attributes. Each attribute skips the types it does not handle; otherwise it checks
 * characters and then calls back into ContainsValue on the same instance for the range check.
 * GetDebugValue turns the stored text into bytes, treating Bit and Word apart from the shared
 * converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public abstract class FbValueViewModel : MVP.BaseViewModelWithDataAnnotation
    {
        internal const string TrueValue = "1";
        internal const string FalseValue = "0";

        
        private string _value;

        /// <summary>
        /// Implementations throw an OverflowException whose message states the allowed range when
        /// the text does not parse or is out of range. The validators turn that message into the
        /// validation error.
        /// </summary>
        public abstract void ContainsValue(string value);

        public bool IsDataCorrect
        {
            // Reads the Error text kept by the base class, so a null or empty Error counts as
            // valid.
            get { return string.IsNullOrEmpty(Error); }
        }

        public VariableType ValueType { get; private set; }

        /// <summary>
        /// Both attributes run on every set, but each ignores types it does not handle. Bit and
        /// Word are checked by neither, and Real only by the float one.
        /// </summary>
        [LongValueValidation]
        [FloatValueValidation]
        public string Value
        {
            // A null value is shown as an empty string, so the validators and the converter never
            // see null from here.
            get { return _value ?? string.Empty; }
            set
            {
                // Validation runs on the new text before it is stored and before the change
                // notification is raised.
                Validate(value, nameof(Value));
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public bool Fixed { get; set; }

        /// <summary>
        /// A fixed "0"/"1" choice list for Bit and Word, and null for every other type; it is set
        /// once in the constructor.
        /// </summary>
        public IList<string> Items { get; }


        protected FbValueViewModel(string value, VariableType valueType) : base(null)
        {
            _value = value;
            ValueType = valueType;
            Items = valueType == VariableType.Bit || valueType == VariableType.Word
                ? new[] {"0", "1"}
                : null;
        }

        /// <summary>
        /// The variableType argument, not ValueType, decides how the text is converted to bytes.
        /// </summary>
        public DebugValue GetDebugValue(int stackCellIndex, VariableType variableType)
        {
            return new DebugValue(ValueFromString(Value, variableType), stackCellIndex, Fixed);
        }

        /// <summary>
        /// Example: a DWord for an ElementNetWriting gets the range 0..65535, so "70000" fails
        /// validation, while for any other element values up to 4294967295 pass. Types other than
        /// Bit, Word, DWord and Real throw NotSupportedException.
        /// </summary>
        public static FbValueViewModel FromVariable(string newValue, VariableType valueType, Element element)
        {
            switch (valueType)
            {
                case VariableType.Bit:
                case VariableType.Word:
                    // Bit and Word share the uint variant with the range 0..1.
                    return new FbValueViewModel<uint>(newValue, valueType) {ValueRange = new ValueRange<uint>(0, 1)};
                case VariableType.DWord:
                    return new FbValueViewModel<uint>(newValue, valueType)
                    {
                        ValueRange = element is ElementNetWriting
                            ? new ValueRange<uint>(0, ushort.MaxValue)
                            : new ValueRange<uint>(0, uint.MaxValue)
                    };
                case VariableType.Real:
                    return new FbValueViewModel<float>(newValue, valueType)
                    {
                        ValueRange = new ValueRange<float>(float.MinValue, float.MaxValue)
                    };
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Проверка переменной на Bit и Word т.к. от 0 делается два типа 0 и 1
        /// </summary>
        private static byte[] ValueFromString(string value, VariableType variableType)
        {
            // For Bit and Word, only the exact text "0" (ordinal compare) gives a single zero
            // byte, and any other text, such as "1", gives a single byte 1. Other types go through
            // VariableValueConverter.
            return variableType == VariableType.Bit || variableType == VariableType.Word
                ? !string.Equals(value, FalseValue, StringComparison.Ordinal) ? new byte[] { 1 } : new byte[1]
                : VariableValueConverter.Instance.ConvertFrom(value, variableType);
        }
    }

    /// <summary>
    /// TValue is the type used both to parse Value and to hold the range bounds; FromVariable uses
    /// uint or float.
    /// </summary>
    public sealed class FbValueViewModel<TValue> : FbValueViewModel
    {
        /// <summary>
        /// FromVariable sets this in an object initializer; ContainsValue reads it for both the
        /// check and the error message.
        /// </summary>
        public ValueRange<TValue> ValueRange { get; set; }

        public FbValueViewModel(string value, VariableType valueType) : base(value, valueType)
        {
        }

        public override void ContainsValue(string value)
        {
            try
            {
                // Parses with the current culture, so which decimal separator parses correctly
                // depends on the user's regional settings.
                var converted = (TValue)Convert.ChangeType(value, typeof(TValue),
                    System.Globalization.CultureInfo.CurrentCulture);
                if (!ValueRange.Contains(converted))
                {
                    // Sends out-of-range values into the same catch as parse failures, so both
                    // report one range message.
                    throw new OverflowException();
                }
            }
            catch (Exception exception) when (exception is FormatException || exception is OverflowException)
            {
                // Example: with range 0..1, both "2" and "abc" end here with a message built from
                // 0 and 1. Exception types other than these two pass through unchanged.
                throw new OverflowException(string.Format(Properties.Resources.ValueRangeString, ValueRange.MinValue,
                    ValueRange.MaxValue));
            }
            
        }
    }

    /// <summary>
    /// Валидирует переменную с плавающей точкой отображаемую, в промежуток <see cref="float.MinValue"/> i
    /// <see cref="float.MaxValue"/>.
    /// </summary>
    public sealed class FloatValueValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Throws when the attribute is placed on a type other than FbValueViewModel, because
            // the range check needs that instance.
            var instance = validationContext.ObjectInstance as FbValueViewModel;
            if (instance == null)
            {
                throw new InvalidOperationException();
            }
            if (instance.ValueType != VariableType.Real)
            {
                return ValidationResult.Success;
            }

            // Only this validator trims, so surrounding spaces are accepted for Real but reported
            // as wrong symbols for integer types.
            var stringValue = value.ToString().Trim();
            // All four checks are evaluated before Or is applied, since they are arguments, so the
            // range check runs even when an earlier check already failed.
            return
                CheckMoreOneSeparators(stringValue)
                .Or(CheckMinusLocation(stringValue))
                .Or(CheckByPermittedSymbols(stringValue))
                .Or(CheckValueRange(stringValue, instance));
        }

        private static ValidationResult CheckMoreOneSeparators(string value)
        {
            // Commas and dots are counted together: "1.5" passes, while "1,5.2" and "1..5" fail.
            return value.ToCharArray().Count(item => item == ',' || item == '.') > 1
                ? new ValidationResult(Jalmenex.ExternalInterfaces.Properties.Resources.DiscoverSomeSeparators)
                : ValidationResult.Success;
        }

        private static ValidationResult CheckMinusLocation(string value)
        {
            // "-5" passes, while "5-" and "--5" fail because their last minus sits after index 0.
            return value.LastIndexOf('-') > 0
                ? new ValidationResult(Jalmenex.ExternalInterfaces.Properties.Resources.MinusMustBeAtFirst)
                : ValidationResult.Success;
        }

        private static ValidationResult CheckByPermittedSymbols(string value)
        {
            char[] permittedSymbols =
            {
                '1', '2', '3', '4', '5', '6', '7', '8', '9', '0',
                ',', '.', '-',
            };
            // Except returns distinct items, so for "1e5ee" the letter e is reported once.
            var wrongSymbols = value.ToCharArray().Except(permittedSymbols).ToList();
            return wrongSymbols.Count > 0
                ? new ValidationResult(string.Format(
                    Jalmenex.ExternalInterfaces.Properties.Resources.WrongSymbols,
                    string.Join(",", wrongSymbols)))
                : ValidationResult.Success;
        }

        private static ValidationResult CheckValueRange(string value, FbValueViewModel viewModel)
        {
            try
            {
                // Any exception from the range check, not only an OverflowException, becomes the
                // error message.
                viewModel.ContainsValue(value);
            }
            catch (Exception exception)
            {
                return new ValidationResult(exception.Message);
            }
            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// Валидирует целочисленную переменную: допустимы только десятичные цифры и значение
    /// из допустимого промежутка.
    /// </summary>
    public sealed class LongValueValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var instance = validationContext.ObjectInstance as FbValueViewModel;
            if (instance == null)
            {
                throw new InvalidOperationException();
            }
            // Only DWord, Byte and Integer values are checked here.
            if (instance.ValueType != VariableType.DWord
                && instance.ValueType != VariableType.Byte
                && instance.ValueType != VariableType.Integer)
            {
                return ValidationResult.Success;
            }

            var stringValue = value.ToString();
            // Empty text passes the symbol check but fails conversion in ContainsValue, so it is
            // reported with the range message.
            return CheckByPermittedSymbols(stringValue).Or(CheckValueRange(stringValue, instance));
        }

        private static ValidationResult CheckByPermittedSymbols(string value)
        {
            // A minus sign is not permitted, so any negative input is rejected before the range
            // check.
            var permittedSymbols = new List<char>
            {
                '1', '2', '3', '4', '5', '6', '7', '8', '9', '0',
            };
            var wrongSymbols = value.ToCharArray().Except(permittedSymbols).ToList();
            return wrongSymbols.Count > 0
                ? new ValidationResult(string.Format(
                    Jalmenex.ExternalInterfaces.Properties.Resources.WrongSymbols,
                    string.Join(",", wrongSymbols)))
                : ValidationResult.Success;
        }

        private static ValidationResult CheckValueRange(string value, FbValueViewModel viewModel)
        {
            try
            {
                viewModel.ContainsValue(value);
            }
            catch (Exception exception)
            {
                return new ValidationResult(exception.Message);
            }
            return ValidationResult.Success;
        }
    }
}
