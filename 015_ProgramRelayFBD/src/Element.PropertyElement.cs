using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD
{
    public abstract partial class Element
    {
        /// <summary>
        /// Свойства блока, которые показывает окно свойств.
        /// </summary>
        [Serializable]
        public class PropertyElement : PropertyBase, IPropertyElement
        {
            protected Element element;
            /// <summary>
            /// Комментарий к блоку; его изменение слышат подписчики значения.
            /// </summary>
            protected ValuePropertyEx comment = new ValuePropertyEx(string.Empty);
            private bool _isAddToMacroProperty;
            private List<ListPropertiesControl.Item> _listDisplayNameProperties = new List<ListPropertiesControl.Item>();

            public PropertyElement()
            {
            }

            public PropertyElement(Element element)
            {
                this.element = element;
            }

            public PropertyElement(Element element, string comment) : this(element)
            {
                this.comment = new ValuePropertyEx(comment ?? string.Empty);
            }

            /// <summary>
            /// Свойства восстановленного блока: комментарий, отображаемые имена и признак
            /// свойства макроса из снимка.
            /// </summary>
            public PropertyElement(Element element, ElementSnapshot snapshot) : this(element, snapshot.Comment)
            {
                _isAddToMacroProperty = snapshot.IsAddToMacroProperty;
                _listDisplayNameProperties = snapshot.DisplayNameOverrides.ToList();
            }

            /// <summary>
            /// Блок, которому принадлежат свойства.
            /// </summary>
            [Browsable(false)]
            public Element ParentElement
            {
                get => element;
                set => element = value;
            }

            /// <summary>
            /// Комментарий к блоку.
            /// </summary>
            public string Comment
            {
                get => comment?.Value?.ToString();
                set
                {
                    (comment ??= new ValuePropertyEx(string.Empty)).SetValue(value ?? string.Empty);
                    OnPropertyChanged(nameof(Comment));
                }
            }

            /// <summary>
            /// Признак, что свойства блока выносятся в свойства макроса, в который он входит.
            /// </summary>
            [Browsable(false)]
            public bool IsAddToMacroProperty
            {
                get => _isAddToMacroProperty;
                set => _isAddToMacroProperty = value;
            }

            /// <summary>
            /// Свойства блока с их отображаемыми именами.
            /// </summary>
            [Browsable(false)]
            public List<ListPropertiesControl.Item> ListDisplayNameProperties
            {
                get => _listDisplayNameProperties ??= new List<ListPropertiesControl.Item>();
                set => _listDisplayNameProperties = value;
            }

            /// <summary>
            /// Признак, что порты блока могут принимать вещественный тип.
            /// </summary>
            [Browsable(false)]
            public virtual bool CanFloat => element?.GetFloatingPorts().Any() ?? false;

            [Browsable(false)]
            public virtual bool CanString => false;

            /// <summary>
            /// Свойства блока, которые можно вынести в свойства макроса: видимые в окне свойств,
            /// объявленные видом блока и не помеченные <see cref="NoMacroAttribute"/>.
            /// </summary>
            internal IEnumerable<PropertyInfo> GetVisibledElementMacroProperties()
            {
                if (Attribute.IsDefined(GetType(), typeof(NoMacroAttribute)))
                    return Enumerable.Empty<PropertyInfo>();

                return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(item => item.DeclaringType != typeof(PropertyElement) && item.DeclaringType != typeof(PropertyBase))
                    .Where(item => item.CanRead && item.GetIndexParameters().Length == 0)
                    .Where(item => item.GetCustomAttribute<BrowsableAttribute>(true)?.Browsable ?? true)
                    .Where(item => !Attribute.IsDefined(item, typeof(NoMacroAttribute)))
                    .Where(IsBrowsableProperty);
            }

            /// <summary>
            /// Признак, что свойство с этим именем можно вынести в свойства макроса.
            /// </summary>
            internal bool IsMacroPropertyVisibled(string propertyName)
            {
                return GetVisibledElementMacroProperties().Any(item => item.Name == propertyName);
            }

            /// <summary>
            /// Подписывается на события значений свойств.
            /// </summary>
            public virtual void AttachToEvents()
            {
            }

            public virtual void DetachFromEvents()
            {
            }

            /// <summary>
            /// Сообщает окну свойств, что значения изменились.
            /// </summary>
            public void Refresh()
            {
                OnPropertyChanged(string.Empty);
            }

            /// <summary>
            /// Смена переменной блока — шаг истории: отмена возвращает блоку прежнюю переменную; шаг
            /// входит в уже начатую группу или сам становится группой. change задаёт новую переменную;
            /// затем проект помечается изменённым.
            /// </summary>
            protected void ChangeVariableDescriptor(BaseVariableInfo previousVariable, Action change)
            {
                var document = element.Drawing;
                var history = document?.GetServiceOfType(typeof(HistoryManager)) as HistoryManager;
                var ownGroup = history != null && !history.StartedGroup;
                if (ownGroup)
                    history.StartTransaction(() => new GroupAction("VariableDescriptor Changed", document));
                history?.Record(() => new PropertyChangedAction(this, new StateProperty("VariableDescriptor", previousVariable), document, true));
                change();
                OnPropertyChanged("VariableDescriptor");
                if (document?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault() is IFormView formView)
                    OnPropertyChanged(formView);
                if (ownGroup)
                    history.Commit();
            }

            [OnDeserialized]
            protected virtual void OnDeserialized(StreamingContext context)
            {
                OnDeserialized();
            }

            protected virtual void OnDeserialized()
            {
                AttachToEvents();
            }

            public override object Clone()
            {
                var clone = (PropertyElement)base.Clone();
                clone._listDisplayNameProperties = ListDisplayNameProperties
                    .Select(item => new ListPropertiesControl.Item(item.Name, item.OldDisplayName, item.NewDisplayName))
                    .ToList();
                return clone;
            }
        }
    }
}
