/*
 * Converts container description trees to and from text in a single-byte code page. Writing walks
 * each item depth-first and emits an opening tag line, then key=value lines for the properties,
 * the item's raw value, its children and a closing [/tag] line, all with CRLF ends. Reading
 * decodes the whole stream and hands the text to DescriptionParser. The static members use code
 * page 1251, while the instance members use the settable CodePage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Jalmenex.DeviceContainersVer2.Services
{
    /// <summary>
    /// Text of container descriptions in the code page of the device, with Windows line ends; the
    /// static members use the Cyrillic code page 1251.
    /// </summary>
    public sealed class DescriptionItemSerializer : IDescriptionItemSerializer
    {
        private const int DefaultCodePage = 1251;
        private const string LineEnd = "\r\n";

        public int CodePage { get; set; } = DefaultCodePage;

        public static IEnumerable<byte> Serialize(IEnumerable<DescriptionItem> items)
        {
            return Serialize(items, DefaultCodePage);
        }

        public static IEnumerable<DescriptionItem> Deserialze(Stream stream)
        {
            return Deserialize(stream, DefaultCodePage);
        }

        /// <summary>
        /// With explicit implementation, calls through the interface use the instance CodePage,
        /// while a direct call on the class reaches the static overload that uses 1251.
        /// </summary>
        IEnumerable<byte> IDescriptionItemSerializer.Serialize(IEnumerable<DescriptionItem> items)
        {
            return Serialize(items, CodePage);
        }

        public IEnumerable<DescriptionItem> Deserialize(Stream stream)
        {
            return Deserialize(stream, CodePage);
        }

        public async Task<IEnumerable<DescriptionItem>> DeserializeAsync(Stream stream)
        {
            // The reader disposes the stream when it is done, so callers cannot reuse the stream
            // afterwards.
            using (var reader = new StreamReader(stream, Encoding.GetEncoding(CodePage)))
            {
                return new DescriptionParser().Parse(await reader.ReadToEndAsync().ConfigureAwait(false));
            }
        }

        private static IEnumerable<byte> Serialize(IEnumerable<DescriptionItem> items, int codePage)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            var text = new StringBuilder();
            foreach (var item in items)
            {
                Write(item, text);
            }

            return Encoding.GetEncoding(codePage).GetBytes(text.ToString());
        }

        private static IEnumerable<DescriptionItem> Deserialize(Stream stream, int codePage)
        {
            using (var reader = new StreamReader(stream, Encoding.GetEncoding(codePage)))
            {
                return new DescriptionParser().Parse(reader.ReadToEnd());
            }
        }

        private static void Write(DescriptionItem item, StringBuilder text)
        {
            text.Append('[').Append(item.ToString()).Append(']').Append(LineEnd);
            foreach (var property in item.Properties)
            {
                text.Append(property.Key).Append('=').Append(property.Value).Append(LineEnd);
            }

            // The value is written as is. A line end is added only when the value does not already
            // end with \n, so no blank line appears before the children.
            if (!string.IsNullOrEmpty(item.Value))
            {
                text.Append(item.Value);
                if (!item.Value.EndsWith("\n", StringComparison.Ordinal))
                {
                    text.Append(LineEnd);
                }
            }

            foreach (var child in item.Children)
            {
                Write(child, text);
            }

            text.Append("[/").Append(item.Tag).Append(']').Append(LineEnd);
        }
    }
}
