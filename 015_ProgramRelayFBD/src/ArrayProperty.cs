using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer;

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

        public ArrayProperty(Element element, Macroes.ElementMacroSnapshot snapshot) : base(element)
        {
            var names = snapshot.Properties.UniquePropertyNames;
            var items = snapshot.Properties.PropertyItemSnapshots;
            for (var i = 0; i < names.Length; i++)
            {
                _properties.Add(names[i], new PropertyItem(items[i]));
            }
        }

        public Dictionary<string, PropertyItem> Properties => _properties;

        /// <summary>
        /// Свойства блоков с одинаковыми именами получают номер: второе свойство Value станет
        /// Value1.
        /// </summary>
        public void AddProperty(string name, PropertyItem item)
        {
            var uniqueName = name;
            for (var index = 1; _properties.ContainsKey(uniqueName); index++)
            {
                uniqueName = name + index;
            }

            _properties.Add(uniqueName, item);
        }

        /// <summary>
        /// Добавляет свойство самого макроса: отображаемые имена его свойств.
        /// </summary>
        public void AddOwnerProperty()
        {
            var name = nameof(ListDisplayNameProperties);
            AddProperty(name, new PropertyItem(name, ParentElement.GetPathToRootElement(), ListDisplayNameProperties) { BaseProperty = this });
        }

        /// <summary>
        /// Макрос можно собрать, когда у каждого вынесенного свойства есть блок внутри макроса.
        /// </summary>
        public bool Validate() => _properties.Values.All(item => item.BaseProperty != null);

        /// <summary>
        /// Свойство блока внутри макроса, вынесенное на макрос.
        /// </summary>
        [Serializable]
        public sealed class PropertyItem : BasePropertyItem
        {
            private readonly NestedElementPath _pathToRootElement;

            public PropertyItem(string name, NestedElementPath pathToRootElement, object defaultValue)
            {
                Name = name;
                _pathToRootElement = pathToRootElement;
                DefaultValue = defaultValue;
            }

            public PropertyItem(PropertyItemSnapshot snapshot)
                : this(snapshot.Name, snapshot.PathToParentElement, snapshot.DefaultValue)
            {
            }

            public NestedElementPath GetPathToRootElement() => _pathToRootElement;

            public PropertyItemSnapshot CreateSnapshot() => new PropertyItemSnapshot(Name, _pathToRootElement, DefaultValue);
        }
    }

    /// <summary>
    /// Свойство Name блока, значение которого читает и пишет макрос.
    /// </summary>
    [Serializable]
    public abstract class BasePropertyItem
    {
        public string Name { get; set; }

        public object DefaultValue { get; set; }

        /// <summary>
        /// Свойства блока, которому принадлежит свойство; пока блок не найден, null.
        /// </summary>
        public Element.PropertyElement BaseProperty { get; set; }

        public object GetValue() => GetValue(Name);

        public object GetValue(string name) => BaseProperty?.GetType().GetProperty(name)?.GetValue(BaseProperty, null);

        public void SetValue(object value) => BaseProperty?.GetType().GetProperty(Name)?.SetValue(BaseProperty, value, null);

        public void ResetValueToDefault() => SetValue(DefaultValue);

        public void InitializeByProperty(Element.PropertyElement property) => BaseProperty = property;
    }
}
