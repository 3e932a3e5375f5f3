using System;
using System.ComponentModel;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Константа.
    /// </summary>
    [Serializable]
    public abstract class ElementConstant : Element
    {
        protected ElementConstant()
        {
        }

        /// <summary>
        /// Свойства константы: её значение в границах её типа.
        /// </summary>
        [Serializable]
        public class PropertyElementConstant : PropertyElement
        {
            private ValuePropertyEx _value;

            public PropertyElementConstant(Element element, ValuePropertyEx value) : base(element)
            {
                _value = value;
            }

            /// <summary>
            /// Значение константы.
            /// </summary>
            [MyCategory("String55")]
            [MyDisplayName("String61")]
            [ExternalProperty("Value")]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValuePropertyEx Value
            {
                get => _value;
                set
                {
                    _value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }
    }
}
