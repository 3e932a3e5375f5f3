/*
 * Converts between an unsigned enumeration index and its display text for property editing. A
 * negative first string index means the enumeration has no strings, so values are shown and parsed
 * as plain numbers. Otherwise, text is looked up in IEnumValueProvider using the value index
 * together with the first string index. The offered values cover _minValue through _maxValue
 * inclusive and are marked exclusive, so the editor offers only those entries.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    public class EnumTypeConverter : UInt32Converter
    {
        private readonly IEnumValueProvider _enumValueProvider;
        /// <summary>
        /// A negative value marks an enumeration without strings; otherwise it is the base paired
        /// with every value index.
        /// </summary>
        private readonly int _firstStringIndex;

        /// <summary>
        /// Used only when parsing text, to limit the provider's search to this many values.
        /// </summary>
        private readonly int _valuesCount;

        /// <summary>
        /// Минимальное допустимое значение.
        /// </summary>
        private readonly int _minValue;

        /// <summary>
        /// Максимальное допустимое значение.
        /// </summary>
        private readonly int _maxValue;

        public EnumTypeConverter(IEnumValueProvider enumValueProvider, int firstStringIndex, int valuesCount, int minValue, int maxValue)
        {
            _enumValueProvider = enumValueProvider ?? throw new ArgumentNullException(nameof(enumValueProvider));
            _firstStringIndex = firstStringIndex;
            _valuesCount = valuesCount;
            _minValue = minValue;
            _maxValue = maxValue;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Conversions to other types, or values that are already strings, fall back to
            // UInt32Converter.
            if (destinationType != typeof(string) || value is string)
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            // For example, value 3 with first string index 10 looks up the pointer (3, 10).
            var valueIndex = Convert.ToInt32(value);

            // Для перечислений без строк индексом самой строки является означенное значение
            return _firstStringIndex < 0
                ? valueIndex.ToString(culture)
                : _enumValueProvider.GetString(new EnumValuePointer(valueIndex, _firstStringIndex));
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        [SuppressMessage("Minor Code Smell", "S2365:Properties should not make collection or array copies", Justification = "It's necessary to get converter to work with collections of UInt32 type.")]
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The values are copied into a list because StandardValuesCollection needs a
            // collection, not a lazy sequence.
            return new StandardValuesCollection(GetValues().ToList());
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Only text can be converted back; any other input throws NotSupportedException.
            if (!(value is string stringValue))
            {
                throw new NotSupportedException();
            }

            // Для перечислений без строк индексом самой строки является означенное значение
            if (_firstStringIndex < 0)
            {
                // "7" gives 7u. "-1" or "abc" throws NotSupportedException.
                if (!uint.TryParse(stringValue, out var valueItem))
                {
                    throw new NotSupportedException();
                }

                return valueItem;
            }

            EnumValuePointer pointer = _enumValueProvider.GetEnumValuePointer(stringValue, _firstStringIndex, _valuesCount);
            // An empty pointer means no text matched among the searched values.
            if (pointer == EnumValuePointer.Empty)
            {
                throw new InvalidOperationException();
            }

            return Convert.ToUInt32(pointer.ValueIndex);
        }

        private IEnumerable<object> GetValues()
        {
            if (_firstStringIndex < 0)
            {
                // With minimum 2 and maximum 5 this gives "2", "3", "4", "5". These strings are
                // parsed back by ConvertFrom.
                return Enumerable
                    .Range(_minValue, _maxValue - _minValue + 1)
                    .Select(item => item.ToString(CultureInfo.CurrentCulture));
            }

            // Returns the provider's strings from the minimum index through the maximum index,
            // both using the same first string index.
            return _enumValueProvider.GetStringRange(
                new EnumValuePointer(_minValue, _firstStringIndex), 
                new EnumValuePointer(_maxValue, _firstStringIndex));
        }
    }
}
