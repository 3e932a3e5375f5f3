/*
 * Parses integers written in decimal or with a 0x prefix in hexadecimal as 64-bit numbers, then
 * narrows them to int or uint without overflow checks.
 */
using System;
using System.Globalization;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Numbers of description files, written in decimal or, with the 0x prefix, in hexadecimal.
    /// </summary>
    public static class StringExtensions
    {
        public static int ParseWithHexRecognitionAsInt(this string text)
        {
            // Higher bits are dropped: 0xFFFFFFFF parses to 4294967295, which becomes -1 as an int
            // but stays 4294967295 as a uint.
            return unchecked((int)ParseWithHexRecognitionAsLong(text));
        }

        public static uint ParseWithHexRecognitionAsUint(this string text)
        {
            return unchecked((uint)ParseWithHexRecognitionAsLong(text));
        }

        private static long ParseWithHexRecognitionAsLong(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            var trimmed = text.Trim();
            // Hex digits take no sign, while the decimal branch accepts a leading sign; text that
            // does not parse throws FormatException.
            return trimmed.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? long.Parse(trimmed.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture)
                : long.Parse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
