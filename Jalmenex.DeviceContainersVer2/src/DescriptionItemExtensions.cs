using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Queries over the sections of a container description.
    /// </summary>
    public static class DescriptionItemExtensions
    {
        private const string ContainerTag = "CONTAINER";
        private const string ContainerNameProperty = "NAME";
        private const string ValueProperty = "VALUE";

        /// <summary>
        /// The sections with the tag, compared case-sensitively.
        /// </summary>
        public static IEnumerable<DescriptionItem> GetNodes(this IEnumerable<DescriptionItem> items, string tag)
        {
            return items.Where(item => string.Equals(item.Tag, tag, StringComparison.Ordinal));
        }

        /// <summary>
        /// The sections and all the sections nested in them, each before its children.
        /// </summary>
        public static IEnumerable<DescriptionItem> GetItemWithChildren(this IEnumerable<DescriptionItem> items)
        {
            foreach (var item in items)
            {
                yield return item;
                foreach (var child in item.Children.GetItemWithChildren())
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// The sections that hold a VALUE, the nodes whose position links refer to.
        /// </summary>
        public static IEnumerable<DescriptionItem> WhereNodeContainsValue(this IEnumerable<DescriptionItem> items)
        {
            return items.Where(item => item.GetPropertyValue(ValueProperty) != null);
        }

        /// <summary>
        /// Position, among the nodes that hold a VALUE, of the first node that matches; -1 when
        /// none does.
        /// </summary>
        public static int FindNodeWithValueIndex(this IEnumerable<DescriptionItem> items, Func<DescriptionItem, bool> predicate)
        {
            var index = 0;
            foreach (var node in items.WhereNodeContainsValue())
            {
                if (predicate(node))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>
        /// First PROPERTY section with the access flags, the type name (case ignored) and the size.
        /// </summary>
        public static DescriptionItem FindPropertyNode(this IEnumerable<DescriptionItem> items, bool readWriteIsEnabled, bool isInput,
            bool isOperative, bool isKomplexTypes, string typeName, int size)
        {
            return items.GetNodes("PROPERTY").FirstOrDefault(item =>
                IsFlag(item, "READ", readWriteIsEnabled) &&
                IsFlag(item, "WRITE", isInput) &&
                IsFlag(item, "OPERATIVE", isOperative) &&
                IsFlag(item, "KOMPLEX_TYPES", isKomplexTypes) &&
                string.Equals(item.GetPropertyValue("TYPE"), typeName, StringComparison.OrdinalIgnoreCase) &&
                item.GetPropertyValue("SIZE")?.ParseWithHexRecognitionAsInt() == size);
        }

        /// <summary>
        /// Writes each value into the DESCRIPTOR whose unique id is the value's parameter.
        /// </summary>
        public static void UpdateDescriptorNodeValues(this IEnumerable<DescriptionItem> items, IEnumerable<DescriptionNodeValue> values)
        {
            var descriptors = items.GetItemWithChildren().GetNodes("DESCRIPTOR").ToList();
            foreach (var value in values)
            {
                var parameterId = value.ParameterId.ToString(CultureInfo.InvariantCulture);
                var descriptor = descriptors.FirstOrDefault(item => string.Equals(item.GetPropertyValue(DescriptorSection.UniqueIdProperty), parameterId, StringComparison.Ordinal))
                                 ?? throw new InvalidOperationException(value.ToString());
                descriptor.SetPropertyValue(value.PropertyName, value.Value);
            }
        }

        /// <summary>
        /// NAME of the CONTAINER section, or null when the description has no such section.
        /// </summary>
        public static string GetContainerName(this IEnumerable<DescriptionItem> items)
        {
            return items.GetNodes(ContainerTag).SingleOrDefault()?.GetPropertyValue(ContainerNameProperty);
        }

        public static void SetContainerName(this IEnumerable<DescriptionItem> items, string containerName)
        {
            var container = items.GetNodes(ContainerTag).SingleOrDefault() ?? throw new InvalidOperationException();
            container.SetPropertyValue(ContainerNameProperty, containerName);
        }

        /// <summary>
        /// Copy of the description made by writing it out and reading it back with the serializer.
        /// </summary>
        public static List<DescriptionItem> Clone(this IEnumerable<DescriptionItem> items, IDescriptionItemSerializer serializer)
        {
            using (var stream = new MemoryStream(serializer.Serialize(items).ToArray()))
            {
                return serializer.Deserialize(stream).ToList();
            }
        }

        /// <summary>
        /// DESCRIPTOR of the first NODE_KAT, the catalog that holds all the container's nodes.
        /// </summary>
        public static DescriptorSection GetRootDescriptorSection(this IEnumerable<DescriptionItem> items)
        {
            var list = items.ToList();
            var descriptorName = list.GetNodes("NODE_KAT").FirstOrDefault()?.GetPropertyValue("DESCRIPTOR") ?? throw new InvalidOperationException();
            var descriptor = list.GetNodes("DESCRIPTOR").FirstOrDefault(item => string.Equals(item.OpeningAttributes, descriptorName, StringComparison.OrdinalIgnoreCase))
                             ?? throw new InvalidOperationException(descriptorName);
            return new DescriptorSection(descriptor);
        }

        /// <summary>
        /// Lines of the STRINGS section of the language, null for the current one; each line is a
        /// quoted string followed by a comma. With no section of the language the first section
        /// is read.
        /// </summary>
        public static IEnumerable<string> GetStrings(this IEnumerable<DescriptionItem> stringsSections, string language)
        {
            var sections = stringsSections.GetNodes("STRINGS").ToList();
            var languageValue = language ?? CurrentLanguageService.Instance.GetCurrentLanguageValue();
            var section = sections.FirstOrDefault(item => item.OpeningAttributes?.Contains(languageValue) == true) ?? sections.FirstOrDefault();
            if (section?.Value == null)
            {
                return Enumerable.Empty<string>();
            }

            return section.Value
                .Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
                .Select(line => line.Trim())
                .Where(line => line.Length > 0)
                .Select(UnquoteString)
                .ToList();
        }

        private static string UnquoteString(string line)
        {
            var text = line.EndsWith(",", StringComparison.Ordinal) ? line.Substring(0, line.Length - 1).TrimEnd() : line;
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"'
                ? text.Substring(1, text.Length - 2)
                : text;
        }

        private static bool IsFlag(DescriptionItem item, string name, bool value)
        {
            return string.Equals(item.GetPropertyValue(name), value ? "YES" : "NO", StringComparison.OrdinalIgnoreCase);
        }
    }
}
