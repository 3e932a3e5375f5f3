using System;
using System.Globalization;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Registers through which other devices reach a memory: the first one and how many follow.
    /// </summary>
    [Serializable]
    public class AddressOutside
    {
        /// <summary>
        /// First register, as the description writes it: decimal, or hexadecimal after 0x.
        /// </summary>
        public string AddressRegister { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// Position of the value in the table of the addresses of its memory.
        /// </summary>
        public int Index { get; set; }

        public int GetStartRegister()
        {
            string text = AddressRegister?.Trim() ?? string.Empty;
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : int.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
