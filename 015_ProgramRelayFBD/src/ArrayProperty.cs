using System;
using System.Collections.Generic;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Свойства макроса: свойства блоков внутри макроса, вынесенные на макрос, по их именам.
    /// </summary>
    [Serializable]
    public sealed class ArrayProperty : Element.PropertyElement
    {
        private readonly Dictionary<string, PropertyItem> _properties = new Dictionary<string, PropertyItem>();

        public ArrayProperty(Element element) : base(element)
        {
        }

        public Dictionary<string, PropertyItem> Properties => _properties;

        /// <summary>
        /// Свойство блока внутри макроса, вынесенное на макрос.
        /// </summary>
        [Serializable]
        public sealed class PropertyItem
        {
            public PropertyItem(string name, DomainLayer.NestedElementPath pathToRootElement, object defaultValue)
            {
                Name = name;
                PathToRootElement = pathToRootElement;
                DefaultValue = defaultValue;
            }

            public PropertyItem(PropertyItemSnapshot snapshot)
                : this(snapshot.Name, snapshot.PathToParentElement, snapshot.DefaultValue)
            {
            }

            public string Name { get; }

            public DomainLayer.NestedElementPath PathToRootElement { get; }

            public object DefaultValue { get; set; }

            public PropertyItemSnapshot CreatePropertyItemSnapshot() => new PropertyItemSnapshot(Name, PathToRootElement, DefaultValue);
        }
    }
}
