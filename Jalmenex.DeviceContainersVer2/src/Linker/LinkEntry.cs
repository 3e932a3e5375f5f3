using System;
using System.Globalization;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace Jalmenex.DeviceContainersVer2.Linker
{
    /// <summary>
    /// Text form of the lines of a LINKS section. A link is written as
    /// LINK&lt;source&gt;=target (SHADOW for a shadow clone), a modifier as
    /// M0x06&lt;point&gt;=value; a point is the variable of a container and a node of it, given by
    /// its index or by its value (variable:3 or variable:VAL_MODE), and the storage parameter is
    /// @STORAGE. Links are written with the index of the node.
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
        /// Variable and node of a point as they are written; the storage parameter has no node.
        /// </summary>
        public static Tuple<string, string> SplitPoint(string text)
        {
            var separator = text.IndexOf(':');
            return separator < 0
                ? Tuple.Create(text, (string)null)
                : Tuple.Create(text.Substring(0, separator), text.Substring(separator + 1));
        }

        public static string FormatPoint(LinkPoint point)
        {
            if (point.IsStorageParameter)
            {
                return StoragePoint;
            }

            return point.ContainerName + ":" + (point.NodeIndex >= 0 ? point.NodeIndex.ToString(CultureInfo.InvariantCulture) : point.Value);
        }

        public static LinkPoint ParsePoint(string text)
        {
            if (string.Equals(text, StoragePoint, StringComparison.Ordinal))
            {
                return LinkPoint.AsStorageParameter();
            }

            var point = SplitPoint(text);
            if (string.IsNullOrEmpty(point.Item1) || string.IsNullOrEmpty(point.Item2))
            {
                throw new FormatException(text);
            }

            return int.TryParse(point.Item2, NumberStyles.None, CultureInfo.InvariantCulture, out var index)
                ? LinkPoint.AsContainerNodeWithIndex(point.Item1, index)
                : LinkPoint.AsContainerNodeWithValueAndIndex(point.Item1, -1, point.Item2);
        }
    }
}
