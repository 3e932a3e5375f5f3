/*
 * Converts the forms a variable's value can arrive in (raw bytes, text, numbers, bools and arrays
 * of these) into one CLR value per variable type, and from there into bytes. ConvertTo picks a
 * route by the value's form: FromBytes, Parse or its own numeric switch, each first folding alias
 * types through Normalize. ConvertFrom runs ConvertTo and encodes the result by its runtime type,
 * and array values recurse element by element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Turns values into the value of a variable type and into the bytes that the device keeps,
    /// low byte first.
    /// </summary>
    public sealed class VariableValueConverter
    {
        /// <summary>
        /// The converter keeps no state, and the private constructor allows no instance but this
        /// one.
        /// </summary>
        public static VariableValueConverter Instance { get; } = new VariableValueConverter();

        private VariableValueConverter()
        {
        }

        /// <summary>
        /// The value as the type holds it: bool, int, uint, ushort, byte, float, long, double or
        /// string. Text is read with the invariant culture; bytes are read as the device keeps
        /// them.
        /// </summary>
        public object ConvertTo(object value, VariableType type)
        {
            // Bytes are decoded by the target type rather than treated as a number.
            if (value is byte[] bytes)
            {
                return FromBytes(bytes, type);
            }

            if (value is VariableValueAsArray array)
            {
                // Each element is converted to the same type and wrapped in a new array, so the
                // result stays an array.
                return new VariableValueAsArray(array.Value.Select(item => ConvertTo(item, type)));
            }

            if (value is string text)
            {
                return Parse(text, type);
            }

            // A null value counts as zero, so it yields false, 0, 0.0 or the text "0".
            value = value ?? 0;
            switch (Normalize(type))
            {
                case VariableType.BOOL:
                    // Anything not already bool is true when its numeric value is nonzero, so 0.4
                    // gives true.
                    return value is bool flag ? flag : Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
                case VariableType.Float32:
                    return Convert.ToSingle(ToNumber(value), CultureInfo.InvariantCulture);
                case VariableType.Real64FloatingPointNumber:
                    return Convert.ToDouble(ToNumber(value), CultureInfo.InvariantCulture);
                case VariableType.UInt32:
                    // Integer targets pass through Int64 and an unchecked cast that keeps only the
                    // low bits: 70000 to UInt16 gives 4464, and -1 gives 65535. Convert.ToInt64
                    // rounds halves to even, so 2.5 becomes 2.
                    return unchecked((uint)Convert.ToInt64(ToNumber(value), CultureInfo.InvariantCulture));
                case VariableType.UInt16:
                    return unchecked((ushort)Convert.ToInt64(ToNumber(value), CultureInfo.InvariantCulture));
                case VariableType.Int16:
                    return unchecked((short)Convert.ToInt64(ToNumber(value), CultureInfo.InvariantCulture));
                case VariableType.Byte:
                    return unchecked((byte)Convert.ToInt64(ToNumber(value), CultureInfo.InvariantCulture));
                case VariableType.SINT:
                    return unchecked((sbyte)Convert.ToInt64(ToNumber(value), CultureInfo.InvariantCulture));
                case VariableType.Long:
                    return Convert.ToInt64(ToNumber(value), CultureInfo.InvariantCulture);
                case VariableType.String:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    // Any type not matched above, Int32 included, becomes a 32-bit int with the
                    // same truncation.
                    return unchecked((int)Convert.ToInt64(ToNumber(value), CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// The bytes in which the device keeps the value of the type.
        /// </summary>
        public byte[] ConvertFrom(object value, VariableType type)
        {
            if (value is VariableValueAsArray array)
            {
                // An array's bytes are its elements' bytes end to end, each element converted to
                // the same type.
                return array.GetValueAsByteArray(type);
            }

            // The runtime type picks the size: bool, byte and sbyte take one byte, ushort and
            // short two, float, uint and int four, and double and long eight.
            object typed = ConvertTo(value, type);
            switch (typed)
            {
                case bool flag:
                    return new[] { flag ? (byte)1 : (byte)0 };
                case float single:
                    return BitConverter.GetBytes(single);
                case double real:
                    return BitConverter.GetBytes(real);
                case uint unsigned:
                    return BitConverter.GetBytes(unsigned);
                case ushort word:
                    return BitConverter.GetBytes(word);
                case short shortValue:
                    return BitConverter.GetBytes(shortValue);
                case byte byteValue:
                    return new[] { byteValue };
                case sbyte signedByte:
                    return new[] { unchecked((byte)signedByte) };
                case long longValue:
                    return BitConverter.GetBytes(longValue);
                case string text:
                    // Text is written in Encoding.Default with one added zero terminator, which
                    // FromBytes strips when reading it back.
                    return Encoding.Default.GetBytes(text + "\0");
                default:
                    return BitConverter.GetBytes((int)typed);
            }
        }

        private object FromBytes(byte[] bytes, VariableType type)
        {
            // Short input is zero-extended to at least eight bytes, so every reader below has
            // enough bytes. On a little-endian host, {0x34, 0x12} read as Int32 gives 4660, and an
            // empty array gives 0 or false.
            var padded = new byte[Math.Max(bytes.Length, 8)];
            Array.Copy(bytes, padded, bytes.Length);
            switch (Normalize(type))
            {
                case VariableType.BOOL:
                    return padded[0] != 0;
                case VariableType.Float32:
                    return BitConverter.ToSingle(padded, 0);
                case VariableType.Real64FloatingPointNumber:
                    return BitConverter.ToDouble(padded, 0);
                case VariableType.UInt32:
                    return BitConverter.ToUInt32(padded, 0);
                case VariableType.UInt16:
                    return BitConverter.ToUInt16(padded, 0);
                case VariableType.Int16:
                    return BitConverter.ToInt16(padded, 0);
                case VariableType.Byte:
                    return padded[0];
                case VariableType.SINT:
                    return unchecked((sbyte)padded[0]);
                case VariableType.Long:
                    return BitConverter.ToInt64(padded, 0);
                case VariableType.String:
                    // Text is read from the unpadded bytes and loses only its trailing zero
                    // characters.
                    return Encoding.Default.GetString(bytes).TrimEnd('\0');
                default:
                    return BitConverter.ToInt32(padded, 0);
            }
        }

        private object Parse(string text, VariableType type)
        {
            text = text.Trim();
            switch (Normalize(type))
            {
                case VariableType.BOOL:
                    // Accepts true or false in any letter case; other text must parse as a number,
                    // which gives true when nonzero.
                    if (bool.TryParse(text, out bool flag))
                    {
                        return flag;
                    }

                    return double.Parse(text, CultureInfo.InvariantCulture) != 0;
                case VariableType.String:
                    return text;
                default:
                    // A decimal comma becomes a dot, and the double then takes ConvertTo's numeric
                    // route: "2,5" for Int32 gives 2.5, then 2. Text that does not parse throws
                    // FormatException.
                    return ConvertTo(double.Parse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture), type);
            }
        }

        private static object ToNumber(object value)
        {
            // Turns a bool into 1 or 0 so the numeric conversions see a number; any other value
            // passes through unchanged.
            return value is bool flag ? (flag ? 1 : 0) : value;
        }

        /// <summary>
        /// The type whose values the device keeps in the same form.
        /// </summary>
        private static VariableType Normalize(VariableType type)
        {
            // Folds alias types onto the types the switches handle, such as Coil to BOOL and
            // HoldingRegister to UInt16; an unmapped type that no switch names is treated as a
            // 32-bit int.
            switch (type)
            {
                case VariableType.Bit:
                case VariableType.Coil:
                case VariableType.DiscreteInput:
                    return VariableType.BOOL;
                case VariableType.Float4:
                    return VariableType.Float32;
                case VariableType.UnsignedInteger:
                case VariableType.Bool32:
                    return VariableType.UInt32;
                case VariableType.HoldingRegister:
                case VariableType.InputRegister:
                case VariableType.MB_INT:
                    return VariableType.UInt16;
                default:
                    return type;
            }
        }
    }
}
