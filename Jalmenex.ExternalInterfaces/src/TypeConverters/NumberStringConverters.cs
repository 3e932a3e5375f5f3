using System;
using System.ComponentModel;
using System.Globalization;

namespace Jalmenex.ExternalInterfaces.TypeConverters
{
    /// <summary>
    /// Integer parameter of a container as the property grid shows it: the text is read and written
    /// through the converter of the parameter's own type, so the range of that type is kept.
    /// </summary>
    public class SignedStringConverter : TypeConverter
    {
        protected SignedStringConverter()
        {
        }

        public SignedStringConverter(TypeConverter typeConverter)
        {
            TypeConverter = typeConverter ?? throw new ArgumentNullException(nameof(typeConverter));
        }

        protected TypeConverter TypeConverter { get; set; }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || TypeConverter.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is string text
                ? ParseText(text.Trim())
                : TypeConverter.ConvertFrom(context, CultureInfo.InvariantCulture, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return destinationType == typeof(string) && value != null && !(value is string)
                ? FormatValue(value)
                : base.ConvertTo(context, culture, value, destinationType);
        }

        protected virtual object ParseText(string text)
        {
            return TypeConverter.ConvertFrom(null, CultureInfo.InvariantCulture, text);
        }

        protected virtual string FormatValue(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Unsigned integer parameter; with <see cref="HexFormat"/> it is shown as 0x and hexadecimal
    /// digits. Text beginning with 0x is read as hexadecimal in either form.
    /// </summary>
    public class UnsignedStringConverter : SignedStringConverter
    {
        public UnsignedStringConverter(TypeConverter typeConverter) : base(typeConverter)
        {
        }

        public bool HexFormat { get; set; }

        protected override object ParseText(string text)
        {
            if (!text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return base.ParseText(text);
            }

            // The value is checked against the range of the parameter's type by its converter.
            var number = ulong.Parse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            return base.ParseText(number.ToString(CultureInfo.InvariantCulture));
        }

        protected override string FormatValue(object value)
        {
            return HexFormat
                ? "0x" + Convert.ToUInt64(value, CultureInfo.InvariantCulture).ToString("X", CultureInfo.InvariantCulture)
                : base.FormatValue(value);
        }
    }

    /// <summary>
    /// Bit mask parameter: shown and entered as binary digits, the highest bit first.
    /// </summary>
    public class BitMaskStringConverter : SignedStringConverter
    {
        public BitMaskStringConverter(TypeConverter typeConverter) : base(typeConverter)
        {
        }

        protected override object ParseText(string text)
        {
            var number = Convert.ToUInt64(text.Replace(" ", string.Empty), 2);
            return base.ParseText(number.ToString(CultureInfo.InvariantCulture));
        }

        protected override string FormatValue(object value)
        {
            return Convert.ToString((long)Convert.ToUInt64(value, CultureInfo.InvariantCulture), 2);
        }
    }

    /// <summary>
    /// Floating point parameter shown in the general form. A comma is taken for the decimal point
    /// as well, whatever the culture of the system.
    /// </summary>
    public class FloatStringConverter : TypeConverter
    {
        public static FloatStringConverter Instance { get; } = new FloatStringConverter();

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is string text
                ? float.Parse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture)
                : Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return destinationType == typeof(string) && value != null && !(value is string)
                ? Format(Convert.ToSingle(value, CultureInfo.InvariantCulture))
                : base.ConvertTo(context, culture, value, destinationType);
        }

        protected virtual string Format(float value)
        {
            return value.ToString("G", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Floating point parameter that the device keeps as mantissa and exponent: shown in the
    /// exponential form.
    /// </summary>
    public class StringFloatConverter : FloatStringConverter
    {
        public new static StringFloatConverter Instance { get; } = new StringFloatConverter();

        protected override string Format(float value)
        {
            return value.ToString("0.######E+0", CultureInfo.InvariantCulture);
        }
    }
}
