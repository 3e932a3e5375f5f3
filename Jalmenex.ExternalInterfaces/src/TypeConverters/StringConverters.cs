/*
 * Converts device parameters between their stored forms and property-grid text: a date and time
 * kept in a uint as seconds after Epoch, a string that must fit a code page, and a plain string.
 * StringCodePageConverter gets its text from StringValueConverter's conversion and then encodes it
 * only to test it, turning an encoder failure into a FormatException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Jalmenex.ExternalInterfaces.TypeConverters
{
    /// <summary>
    /// Date and time parameter that the device keeps as the number of seconds since 01.01.2000.
    /// </summary>
    public class DateTimeUIntConverter : TypeConverter
    {
        /// <summary>
        /// Epoch has DateTimeKind.Unspecified, so the subtraction in ConvertTo ignores the kind of
        /// the value given.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(2000, 1, 1, 0, 0, 0);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(uint) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            switch (value)
            {
                case string text:
                    // With no culture given, the current culture is used, the same one ConvertTo
                    // formats with.
                    return DateTime.Parse(text, culture ?? CultureInfo.CurrentCulture);
                case DateTime dateTime:
                    return dateTime;
                default:
                    // Any other value is read as whole seconds after Epoch; for example, 86400
                    // gives the next day. A negative number makes Convert.ToUInt32 throw
                    // OverflowException.
                    return Epoch.AddSeconds(Convert.ToUInt32(value, CultureInfo.InvariantCulture));
            }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is DateTime dateTime)
            {
                if (destinationType == typeof(uint))
                    return checked((uint)(dateTime - Epoch).TotalSeconds);
                if (destinationType == typeof(string))
                    return dateTime.ToString(culture ?? CultureInfo.CurrentCulture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// String parameter written in the device's code page: text with characters the code page
    /// lacks is refused.
    /// </summary>
    public class StringCodePageConverter : StringValueConverter
    {
        private readonly Encoding _encoding;

        public StringCodePageConverter(int codePage)
        {
            // ExceptionFallback makes GetBytes throw on a character the code page cannot hold
            // instead of replacing it.
            _encoding = Encoding.GetEncoding(codePage, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = (string)base.ConvertFrom(context, culture, value);
            try
            {
                // The bytes are discarded; the call only tests the text.
                _encoding.GetBytes(text);
            }
            catch (EncoderFallbackException exception)
            {
                throw new FormatException(exception.Message, exception);
            }
            return text;
        }
    }

    /// <summary>
    /// String parameter: the text is the value.
    /// </summary>
    public class StringValueConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value becomes the empty string.
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
