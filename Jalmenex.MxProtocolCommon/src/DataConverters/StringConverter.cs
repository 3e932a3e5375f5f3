using System;
using System.Linq;
using System.Text;

namespace Jalmenex.MxProtocolCommon.DataConverters
{
    /// <summary>
    /// Text of <c>size</c> registers, two characters each, one byte a character in code page 1251,
    /// ended by a zero byte when it is shorter.
    /// </summary>
    public sealed class StringConverter : IModbusValueConverter<string>
    {
        private static readonly Encoding TextEncoding = Encoding.GetEncoding(1251);

        private readonly int _size;

        public StringConverter(int size)
        {
            if (size < 0)
                throw new ArgumentOutOfRangeException(nameof(size));
            _size = size;
        }

        public string Convert(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            var text = data.Take(_size * 2).TakeWhile(item => item != 0).ToArray();
            return TextEncoding.GetString(text).TrimEnd(' ');
        }

        /// <summary>
        /// Longer text is cut to <c>size</c> registers; the bytes are padded with zeros to whole
        /// registers.
        /// </summary>
        public byte[] ConvertBack(string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            var text = TextEncoding.GetBytes(value).Take(_size * 2).ToArray();
            var data = new byte[text.Length + text.Length % 2];
            Array.Copy(text, data, text.Length);
            return data;
        }
    }
}
