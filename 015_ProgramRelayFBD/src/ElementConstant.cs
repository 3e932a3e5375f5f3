/*
 * Holds one value, shows it as the element's title and compiles it into the program as a Const
 * block. Values come in as a ValuePropertyEx, another IValueProperty or a raw object, and
 * ToValueProperty turns them into a ValuePropertyEx. Create makes a scheme constant whose output
 * port has a given type. The public object constructor alone passes no build director, which gives
 * the form used for unconnected inputs. FromSnapshot reads the output type back from the single
 * output port. Changing Value through the property object redraws the title.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Константа: подаёт своё значение на выход. Анализ схемы ставит такие же константы на
    /// неподключённые входы блоков.
    /// </summary>
    [Serializable]
    public class ElementConstant : Element
    {
        /// <summary>
        /// Версия формата значения в снимке: значение хранится вместе с его границами.
        /// </summary>
        private const uint SnapshotValueVersion = 1;

        protected ElementConstant()
        {
        }

        /// <summary>
        /// Константа, которой нет на схеме: значение для неподключённого входа.
        /// </summary>
        public ElementConstant(object value)
            : base(string.Empty, null, new NPointF(0f, 0f), false, FB.Const)
        {
            // Property must be assigned first because Value reads through it. The title line below
            // would fail if property were still null.
            property = new PropertyElementConstant(this, ToValueProperty(value));
            title = Value.ToString();
        }

        private ElementConstant(ElementSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot, buildDirector)
        {
        }

        /// <summary>
        /// Значение константы.
        /// </summary>
        public ValuePropertyEx Value => ((PropertyElementConstant)property).Value;

        /// <summary>
        /// Константа схемы со значением value и выходом его типа.
        /// </summary>
        internal static ElementConstant Create(object value, VariableType type)
        {
            var constant = new ElementConstant(value);
            // The director is attached after construction and before Initialize, because the
            // object constructor gives the element none.
            constant._buildDirector = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, ElementBlock.FontSize, null, type);
            constant.Initialize();
            return constant;
        }

        internal static ElementConstant FromSnapshot(ElementConstantSnapshot snapshot)
        {
            var elementSnapshot = snapshot.ElementSnapshot;
            // Single throws unless the snapshot has exactly one output port. That port's line type
            // becomes the output type of the rebuilt constant.
            var type = elementSnapshot.Ports.Single(item => item.TypePort == PortType.Output).TypeLine.DataType;
            var director = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, elementSnapshot.FontSize, null, type);

            var constant = new ElementConstant(elementSnapshot, director);
            // The property is set after the private constructor and before InitializeBySnapshot,
            // so the value exists when the element is initialised.
            constant.property = new PropertyElementConstant(constant, elementSnapshot, ToValueProperty(snapshot.Value));
            constant.InitializeBySnapshot(elementSnapshot);
            return constant;
        }

        public ElementConstantSnapshot CreateSnapshot()
        {
            return new ElementConstantSnapshot(CreateElementSnapshot(), Value, SnapshotValueVersion);
        }

        /// <summary>
        /// Показывает значение константы в её обозначении.
        /// </summary>
        public void UpdateTextValue()
        {
            title = Value.ToString();
            // The title primitive is only updated if it exists under that name. With no Document,
            // no views are refreshed.
            if (Primitives.GetChildByName(ElementBuilder.TitlePrimitiveName) is NTextPrimitive primitive)
                primitive.Text = title;
            Document?.SmartRefreshAllViews();
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // Константа без выхода, которую анализ ставит на вход, берёт тип от своего значения.
            var type = GetVariableTypeFromPorts();
            if (type == VariableType.None)
                type = Value.Value is float ? VariableType.Float32 : Value.Value is bool ? VariableType.BOOL : VariableType.None;
            // The bytes are converted once and used three times: as the constant block, after the
            // Const block code, and as the argument to the simulator's Const method. These three
            // steps run in that order.
            var bytes = VariableValueConverter.Instance.ConvertFrom(Value.Value, type);
            program.AddConstantBlockToCode(bytes);
            program.AddFunctionalBlockToCode(FB.Const);
            Simulator.Methods.Blocks[FB.Const].Invoke(program, bytes);
        }

        private static ValuePropertyEx ToValueProperty(object value)
        {
            // ValuePropertyEx is checked first and returned as the same instance. Other
            // IValueProperty values are copied with their bounds. Anything else is wrapped without
            // explicit bounds.
            switch (value)
            {
                case ValuePropertyEx valueProperty:
                    return valueProperty;
                case IValueProperty other:
                    return new ValuePropertyEx(other.Value, other.MinValue, other.MaxValue);
                default:
                    return new ValuePropertyEx(value);
            }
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

            public PropertyElementConstant(Element element, ElementSnapshot snapshot, ValuePropertyEx value) : base(element, snapshot)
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
                    // The value is stored first, then the owning constant redraws its title from
                    // it, and only then is the change event raised. Listeners therefore see both
                    // the new value and the updated title.
                    _value = value;
                    (element as ElementConstant)?.UpdateTextValue();
                    OnPropertyChanged(nameof(Value));
                }
            }
        }
    }
}
