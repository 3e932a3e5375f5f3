using System;
using System.ComponentModel;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD
{
    public abstract partial class ElementVariable
    {
        /// <summary>
        /// Свойства блока переменной: переменная схемы и её начальное значение.
        /// </summary>
        [Serializable]
        public class PropertyElementVar : PropertyElement
        {
            private Guid _variableId;

            public PropertyElementVar(Element element, Guid variableId) : base(element)
            {
                _variableId = variableId;
            }

            /// <summary>
            /// Переменная схемы; блок хранит только её идентификатор и ищет её в документе.
            /// </summary>
            [MyCategory("String55")]
            [MyDisplayName("String538")]
            [NoMacro]
            public BaseVariableInfo VariableDescriptor
            {
                get
                {
                    if (!(element.Drawing is DrawingDocument drawingDocument))
                        return EmptyVariableInfo.Instance;
                    return (BaseVariableInfo)drawingDocument.GetVariableDescriptor(_variableId) ?? EmptyVariableInfo.Instance;
                }
                set
                {
                    if (_variableId == value.UniqueId)
                        return;
                    _variableId = value.UniqueId;
                    OnPropertyChanged(nameof(VariableDescriptor));
                }
            }

            /// <summary>
            /// Начальное значение переменной.
            /// </summary>
            [MyCategory("String55")]
            [MyDisplayName("String260")]
            [MyDescription("String261")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ExternalProperty("Value")]
            public ValuePropertyEx DefaultValue => VariableDescriptor?.DefaultValue;
        }
    }
}
