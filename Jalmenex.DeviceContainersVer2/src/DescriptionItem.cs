using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Jalmenex.DeviceContainersVer2.Linker;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// One section of a container description file: a tag with its opening attributes, named
    /// properties, free text lines and nested sections.
    /// </summary>
    public class DescriptionItem
    {
        private const char InstanceSeparator = '$';

        private readonly List<DescriptionItemProperty> _properties = new List<DescriptionItemProperty>();

        public DescriptionItem(string tag)
            : this(tag, null, null)
        {
        }

        public DescriptionItem(string tag, IEnumerable<KeyValuePair<string, string>> properties)
            : this(tag, properties, null)
        {
        }

        public DescriptionItem(string tag, IEnumerable<KeyValuePair<string, string>> properties, IEnumerable<DescriptionItem> children)
        {
            Tag = tag ?? throw new ArgumentNullException(nameof(tag));
            Children = children?.ToList() ?? new List<DescriptionItem>();
            foreach (var property in properties ?? Enumerable.Empty<KeyValuePair<string, string>>())
            {
                AddProperty(property.Key, property.Value);
            }
        }

        public string Tag { get; }

        /// <summary>
        /// Text that follows the tag in the opening line, for example the name of a DESCRIPTOR.
        /// </summary>
        public string OpeningAttributes { get; set; }

        /// <summary>
        /// Lines of the section that are not properties, such as the strings of a STRINGS section.
        /// </summary>
        public string Value { get; set; }

        public List<DescriptionItem> Children { get; }

        internal IEnumerable<DescriptionItemProperty> Properties => _properties;

        /// <summary>
        /// Name of a container instance: the template name and the instance number joined by '$'.
        /// Number 0 keeps the template name.
        /// </summary>
        public static string CreateInstanceContainerName(string containerName, uint containerModificator)
        {
            if (containerName == null)
            {
                throw new ArgumentNullException(nameof(containerName));
            }

            return containerModificator == 0
                ? containerName
                : GetTemplateContainerName(containerName) + InstanceSeparator + containerModificator;
        }

        /// <summary>
        /// Name of the template that a container instance was made from.
        /// </summary>
        public static string GetTemplateContainerName(string containerName)
        {
            if (containerName == null)
            {
                throw new ArgumentNullException(nameof(containerName));
            }

            var separatorIndex = containerName.IndexOf(InstanceSeparator);
            return separatorIndex < 0 ? containerName : containerName.Substring(0, separatorIndex);
        }

        /// <summary>
        /// Value of the first property with the name; a key with an attribute in angle brackets,
        /// such as VALUE&lt;0x0010&gt;, is found by its name alone. Null when there is none.
        /// </summary>
        public string GetPropertyValue(string name)
        {
            return FindProperty(name)?.Value;
        }

        /// <summary>
        /// Attribute in angle brackets of the first property with the name, or null.
        /// </summary>
        public string GetPropertyAttribute(string name)
        {
            return FindProperty(name)?.Attribute;
        }

        /// <summary>
        /// Sets the property; a property with the same name, whatever its attribute, is replaced.
        /// </summary>
        public DescriptionItem SetPropertyValue(string key, string value)
        {
            var property = DescriptionItemProperty.Parse(key, value);
            var index = _properties.FindIndex(item => string.Equals(item.Name, property.Name, StringComparison.Ordinal));
            if (index < 0)
            {
                _properties.Add(property);
            }
            else
            {
                _properties[index] = property;
            }

            return this;
        }

        /// <summary>
        /// Names of the properties whose value is the text given or matches it as a whole when it
        /// is read as a regular expression, so that a '$' escaped as "\$" matches the sign itself.
        /// </summary>
        public IEnumerable<string> GetPropertyNamesByValue(string valuePattern)
        {
            Regex regex;
            try
            {
                regex = new Regex("^(?:" + valuePattern + ")$", RegexOptions.CultureInvariant);
            }
            catch (ArgumentException)
            {
                // Text that is no regular expression is only compared as it is.
                regex = null;
            }

            return _properties
                .Where(item => item.Value != null &&
                               (string.Equals(item.Value, valuePattern, StringComparison.Ordinal) || regex?.IsMatch(item.Value) == true))
                .Select(item => item.Name)
                .ToList();
        }

        /// <summary>
        /// Adds to this LINKS section a link that copies the value of one node to another.
        /// </summary>
        public void SetLinkValue(LinkPoint from, LinkPoint to, IGenerateVariableNameService generateVariableNameService)
        {
            AddLink(LinkEntry.LinkName, from, to, generateVariableNameService);
        }

        /// <summary>
        /// Adds a link by the variable names of the two containers and the node indexes.
        /// </summary>
        public void SetLinkValue(string fromVariableName, int fromNodeIndex, string toVariableName, int toNodeIndex)
        {
            AddLinkEntry(new LinkEntry(
                LinkEntry.LinkName,
                LinkPoint.AsContainerNodeWithIndex(fromVariableName, fromNodeIndex),
                LinkPoint.AsContainerNodeWithIndex(toVariableName, toNodeIndex)));
        }

        /// <summary>
        /// Adds a link that makes the first node a shadow clone of the second: both share one
        /// value instead of copying it.
        /// </summary>
        public void SetLinkValueAsShadowClone(LinkPoint from, LinkPoint to, IGenerateVariableNameService generateVariableNameService)
        {
            AddLink(LinkEntry.ShadowCloneName, from, to, generateVariableNameService);
        }

        /// <summary>
        /// Writes with the index of its node every point of this LINKS section that names the node
        /// by its value; <paramref name="findNodeIndex"/> gives the index from the container
        /// variable and the value, below 0 when the node is not found (the point stays as it is).
        /// </summary>
        public void ResolveNodeValues(Func<string, string, int> findNodeIndex)
        {
            for (var i = 0; i < _properties.Count; i++)
            {
                var property = _properties[i];
                if (!LinkEntry.IsLink(property) && !LinkEntry.IsModifier(property))
                {
                    continue;
                }

                var attribute = Resolve(property.Attribute, findNodeIndex);
                var value = LinkEntry.IsLink(property) ? Resolve(property.Value, findNodeIndex) : property.Value;
                _properties[i] = new DescriptionItemProperty(property.Name, attribute, value);
            }
        }

        private static string Resolve(string pointText, Func<string, string, int> findNodeIndex)
        {
            var point = LinkEntry.ParsePoint(pointText);
            if (point.IsStorageParameter || point.NodeIndex >= 0)
            {
                return pointText;
            }

            var index = findNodeIndex(point.ContainerName, point.Value);
            return index < 0 ? pointText : LinkEntry.FormatPoint(LinkPoint.AsContainerNodeWithIndex(point.ContainerName, index));
        }

        /// <summary>
        /// Modifiers of this LINKS section, each with the link point it applies to.
        /// </summary>
        public IEnumerable<Tuple<Modifier, LinkPoint>> GetAllLinksWithModifiers()
        {
            return _properties
                .Where(LinkEntry.IsModifier)
                .Select(item => Tuple.Create(new Modifier(item.Name, item.Value), LinkEntry.ParsePoint(item.Attribute)))
                .ToList();
        }

        /// <summary>
        /// Modifiers of this LINKS section that apply to the node of the link point: the same
        /// container variable and the same node index or node value.
        /// </summary>
        public IEnumerable<Modifier> GetContainerLinksWithModifiers(LinkPoint linkPoint)
        {
            if (linkPoint == null)
            {
                throw new ArgumentNullException(nameof(linkPoint));
            }

            return GetAllLinksWithModifiers()
                .Where(item => item.Item2.PointsToSameNode(linkPoint))
                .Select(item => item.Item1)
                .ToList();
        }

        /// <summary>
        /// Links of this LINKS section that end in a node of the container variable: its name and
        /// the index of the node as written.
        /// </summary>
        public IEnumerable<Tuple<string, string>> GetContainerLinksAsDestination(string variableName)
        {
            return GetLinkPoints(variableName, item => item.Value);
        }

        /// <summary>
        /// Links of this LINKS section that start at a node of the container variable: its name
        /// and the index of the node as written.
        /// </summary>
        public IEnumerable<Tuple<string, string>> GetContainerLinksAsSource(string variableName)
        {
            return GetLinkPoints(variableName, item => item.Attribute);
        }

        /// <summary>
        /// Deep copy of the section with its properties and nested sections.
        /// </summary>
        internal DescriptionItem Clone()
        {
            var clone = new DescriptionItem(Tag, null, Children.Select(item => item.Clone()))
            {
                OpeningAttributes = OpeningAttributes,
                Value = Value
            };
            clone._properties.AddRange(_properties);
            return clone;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(OpeningAttributes) ? Tag : Tag + " " + OpeningAttributes;
        }

        internal void AddProperty(string key, string value)
        {
            _properties.Add(DescriptionItemProperty.Parse(key, value));
        }

        private DescriptionItemProperty FindProperty(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            var key = DescriptionItemProperty.Parse(name, null);
            return _properties.FirstOrDefault(item =>
                string.Equals(item.Name, key.Name, StringComparison.Ordinal) &&
                (key.Attribute == null || string.Equals(item.Attribute, key.Attribute, StringComparison.Ordinal)));
        }

        private IEnumerable<Tuple<string, string>> GetLinkPoints(string variableName, Func<DescriptionItemProperty, string> selectPoint)
        {
            return _properties
                .Where(LinkEntry.IsLink)
                .Select(item => LinkEntry.SplitPoint(selectPoint(item)))
                .Where(point => string.Equals(point.Item1, variableName, StringComparison.InvariantCulture))
                .ToList();
        }

        private void AddLink(string kind, LinkPoint from, LinkPoint to, IGenerateVariableNameService generateVariableNameService)
        {
            if (generateVariableNameService == null)
            {
                throw new ArgumentNullException(nameof(generateVariableNameService));
            }

            AddLinkEntry(new LinkEntry(kind, from.ToVariablePoint(generateVariableNameService), to.ToVariablePoint(generateVariableNameService)));
        }

        private void AddLinkEntry(LinkEntry entry)
        {
            if (!string.Equals(Tag, "LINKS", StringComparison.Ordinal))
            {
                throw new InvalidOperationException();
            }

            var property = entry.ToProperty();
            if (!_properties.Contains(property))
            {
                _properties.Add(property);
            }
        }
    }
}
