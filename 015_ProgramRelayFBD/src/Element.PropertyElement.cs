using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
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
            private Element _parentElement;
            private string _comment;
            private bool _isAddToMacroProperty;
            private List<ListPropertiesControl.Item> _listDisplayNameProperties = new List<ListPropertiesControl.Item>();

            public PropertyElement()
            {
            }

            public PropertyElement(Element element)
            {
                _parentElement = element;
            }

            public PropertyElement(Element element, string comment) : this(element)
            {
                _comment = comment;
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
                get => _parentElement;
                set => _parentElement = value;
            }

            /// <summary>
            /// Комментарий к блоку.
            /// </summary>
            public string Comment
            {
                get => _comment;
                set
                {
                    _comment = value;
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
            public List<ListPropertiesControl.Item> ListDisplayNameProperties => _listDisplayNameProperties ??= new List<ListPropertiesControl.Item>();

            /// <summary>
            /// Признак, что порты блока могут принимать вещественный тип.
            /// </summary>
            [Browsable(false)]
            public virtual bool CanFloat => _parentElement?.GetFloatingPorts().Any() ?? false;

            [Browsable(false)]
            public virtual bool CanString => false;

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

            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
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
