using System;
using System.Globalization;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace Jalmenex.DeviceContainersVer2.Linker
{
    /// <summary>
    /// Text form of the lines of a LINKS section. A link is written as
    /// LINK&lt;source&gt;=target (SHADOW for a shadow clone), a modifier as
    /// M0x06&lt;point&gt;=value; a point is variable:index or variable:index:value, and the storage
    /// parameter is @STORAGE.
    /// </summary>
    internal sealed class LinkEntry
    {
        public const string LinkName = "LINK";
        public const string ShadowCloneName = "SHADOW";

        private const string StoragePoint = "@STORAGE";
        private const string ModifierPrefix = "M0x";

        public LinkEntry(string kind, LinkPoint from, LinkPoint to)
        {
            Kind = kind;
            From = from ?? throw new ArgumentNullException(nameof(from));
            To = to ?? throw new ArgumentNullException(nameof(to));
        }

        public string Kind { get; }

        public LinkPoint From { get; }

        public LinkPoint To { get; }

        public DescriptionItemProperty ToProperty()
        {
            return new DescriptionItemProperty(Kind, FormatPoint(From), FormatPoint(To));
        }

        public static bool IsModifier(DescriptionItemProperty property)
        {
            return property.Attribute != null && property.Name.StartsWith(ModifierPrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsLink(DescriptionItemProperty property)
        {
            return property.Attribute != null &&
                   (string.Equals(property.Name, LinkName, StringComparison.Ordinal) ||
                    string.Equals(property.Name, ShadowCloneName, StringComparison.Ordinal));
        }

        /// <summary>
        /// Variable and node index of a point as they are written; the storage parameter has no
        /// index.
        /// </summary>
        public static Tuple<string, string> SplitPoint(string text)
        {
            var parts = text.Split(new[] { ':' }, 3);
            return Tuple.Create(parts[0], parts.Length > 1 ? parts[1] : null);
        }

        public static string FormatPoint(LinkPoint point)
        {
            if (point.IsStorageParameter)
            {
                return StoragePoint;
            }

            var text = point.ContainerName + ":" + point.NodeIndex.ToString(CultureInfo.InvariantCulture);
            return point.Value == null ? text : text + ":" + point.Value;
        }

        public static LinkPoint ParsePoint(string text)
        {
            if (string.Equals(text, StoragePoint, StringComparison.Ordinal))
            {
                return LinkPoint.AsStorageParameter();
            }

            var parts = text.Split(new[] { ':' }, 3);
            if (parts.Length < 2 || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var index))
            {
                throw new FormatException(text);
            }

            return parts.Length == 3
                ? LinkPoint.AsContainerNodeWithValueAndIndex(parts[0], index, parts[2])
                : LinkPoint.AsContainerNodeWithIndex(parts[0], index);
        }
    }
}
