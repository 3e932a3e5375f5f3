/*
 * A device analogue input that works in one of two modes. Analogue mode gives a REAL variable;
 * discrete mode gives a Bool. Besides the base input state, it holds eight device Parameter
 * objects bound to the analogue channel index. Their text values mirror the PropertyInputAnalogue
 * fields: UpdateParameterValues fills them after creation or restore, and only the InputType and
 * SensorType setters keep them in step afterwards. GetConfigurationParameters picks the subset for
 * the current mode and sensor. Switching modes retypes the output port and variable only while no
 * line is attached. Grid visibility follows each property's ModeLead attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Аналоговый вход прибора. Вход работает как аналоговый (значение REAL в пределах измерения
    /// датчика) или как дискретный (BOOL по порогам); его настройки - параметры прибора.
    /// </summary>
    [Serializable]
    public class ElementInputAnalogue : ElementInput, IConfigurationParameters
    {
        /// <summary>
        /// Each device setting is a Parameter on the same channel _indexAnalogue. Its Value holds
        /// the text that is sent to or checked against the device.
        /// </summary>
        private Parameter _inM;
        private Parameter _inT;
        private Parameter _fTau;
        private Parameter _ainL;
        private Parameter _ainH;
        private Parameter _plcL;
        private Parameter _aRes;
        private Parameter _dSel;
        /// <summary>
        /// Channel number of the analogue input. It is kept apart from the base input number and
        /// stored in the snapshot.
        /// </summary>
        private int _indexAnalogue;

        public int IndexAnalogue => _indexAnalogue;

        public ElementInputAnalogue()
        {
        }

        protected ElementInputAnalogue(InOutDescription inputDescription, int indexInput, int indexAnalogue, NPointF pointTopLeft,
            ElementBaseDirector buildDirector)
            : base(inputDescription.Title, inputDescription.Description, indexInput, pointTopLeft, buildDirector)
        {
            CreateParameters(indexAnalogue);
        }

        private ElementInputAnalogue(ElementInputAnalogSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementInputSnapshot, buildDirector)
        {
            CreateParameters(snapshot.ParameterIndex);
        }

        private void CreateParameters(int indexAnalogue)
        {
            _indexAnalogue = indexAnalogue;
            // Both constructors call CreateParameters, which sets the types, names and channel.
            // Values are filled only later, by UpdateParameterValues.
            _inM = new Parameter(ParameterNames.IN_M, typeof(TypeInputEnum), indexAnalogue, Resources.String257, false);
            _inT = new Parameter(ParameterNames.IN_T, typeof(EnumTypeSensor), indexAnalogue, Resources.String259, false);
            _fTau = new Parameter(ParameterNames.F_TAU, typeof(float), indexAnalogue, Resources.String262, false);
            _ainL = new Parameter(ParameterNames.AIN_L, typeof(float), indexAnalogue, Resources.String263, false);
            _ainH = new Parameter(ParameterNames.AIN_H, typeof(float), indexAnalogue, Resources.String264, false);
            _plcL = new Parameter(ParameterNames.PLC_L, typeof(float), indexAnalogue, Resources.String265, false);
            _aRes = new Parameter(ParameterNames.A_RES, typeof(float), indexAnalogue, Resources.String268, false);
            _dSel = new Parameter(ParameterNames.DSel, typeof(byte), indexAnalogue, Resources.String269, false);
        }

        public static ElementInputAnalogue Create(InOutDescription inputDescription, int indexInput, int indexAnalogue, NPointF pointTopLeft,
            ElementBaseDirector buildDirector)
        {
            var input = new ElementInputAnalogue(inputDescription, indexInput, indexAnalogue, pointTopLeft, buildDirector)
            {
                DefaultValue = 0
            };
            // The descriptor is typed from the property's starting mode before the property is
            // attached. The parameter texts are copied from it only after Initialize.
            var property = new PropertyInputAnalogue(input, inputDescription);
            input._inputVariableInfo = input.CreateInputVariableInfo(PropertyInputAnalogue.GetVariableType(property.InputType));
            input.property = property;
            input.Initialize();
            input.UpdateParameterValues(property);
            return input;
        }

        internal static ElementInputAnalogue FromSnapshot(ElementInputAnalogSnapshot snapshot)
        {
            // Unlike the base input, the variable type comes from the stored mode, not from the
            // port's line type.
            var variableType = PropertyInputAnalogue.GetVariableType(snapshot.InputType);
            var director = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName,
                snapshot.ElementInputSnapshot.ElementSnapshot.FontSize, null, variableType, 10f);
            var input = new ElementInputAnalogue(snapshot, director);
            var property = new PropertyInputAnalogue(input, snapshot);
            input._inputVariableInfo = input.CreateInputVariableInfo(variableType);
            input.property = property;
            input.InitializeBySnapshot(snapshot.ElementInputSnapshot.ElementSnapshot);
            input.UpdateParameterValues(property);
            return input;
        }

        /// <summary>
        /// This hides the base CreateSnapshot and adds every setting, the sensor, the channel and
        /// the mode. Level0 is saved here even though no device parameter carries it.
        /// </summary>
        internal new ElementInputAnalogSnapshot CreateSnapshot()
        {
            var property = (PropertyInputAnalogue)this.property;
            return new ElementInputAnalogSnapshot(base.CreateSnapshot(), Convert.ToSingle(property.Filter.Value),
                Convert.ToSingle(property.MinMeasuring.Value), Convert.ToSingle(property.MaxMeasuring.Value),
                Convert.ToSingle(property.Level0.Value), Convert.ToSingle(property.Level1.Value),
                Convert.ToSingle(property.ResistanceInput.Value), property.SensorType, Convert.ToInt32(property.DotValue.Value),
                _indexAnalogue, property.InputType);
        }

        /// <summary>
        /// Аналоговый вход настраивается типом датчика, фильтром, пределами измерения и положением
        /// точки (для термосопротивления - ещё его сопротивлением), дискретный - порогом.
        /// </summary>
        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            var property = (PropertyInputAnalogue)Property;
            // Discrete mode sends only the mode and the Level1 threshold. An analogue input with a
            // current sensor sends six parameters; a resistance sensor adds _aRes for seven.
            if (property.InputType == TypeInputEnum.Discret)
                return new[] { _inM, _plcL };
            return property.SensorType == EnumTypeSensor.Resistance
                ? new[] { _inM, _inT, _fTau, _ainL, _ainH, _dSel, _aRes }
                : new[] { _inM, _inT, _fTau, _ainL, _ainH, _dSel };
        }

        /// <summary>
        /// Режим входа в приборе должен совпадать с режимом входа в схеме.
        /// </summary>
        public void ValidateParameters(IDeviceCommunication deviceCommunication)
        {
            var property = (PropertyInputAnalogue)Property;
            // The expected device value is the decimal number of the scheme's InputType, as given
            // by the D enum format. A mismatch is reported with String270.
            deviceCommunication.CheckParameterValue(_inM, new[] { Enum.Format(typeof(TypeInputEnum), property.InputType, "D") },
                Resources.String270);
        }

        /// <summary>
        /// Аналоговый вход показывает значение своей переменной в её типе, дискретный - как
        /// остальные входы.
        /// </summary>
        public override void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var shape = OutputValueShapes.FirstOrDefault();
            // Discrete inputs, and inputs with no output value shape, show their value the way the
            // base input does.
            if (((PropertyInputAnalogue)Property).InputType == TypeInputEnum.Discret || shape == null)
            {
                base.SimulationOutput(program, compiler, context);
                return;
            }
            var variable = _inputVariableInfo.GetRealVariable(program);
            // The value is converted on the calling thread. Only the shape update is posted to the
            // synchronization context, so it shows the value read at this moment.
            var simulateValue = VariableValueConverter.Instance.ConvertFrom(variable.ValueSimulator, variable.Template.ValueType);
            context.Post(() =>
            {
                shape.SetNewValue(simulateValue);
                shape.Visible = true;
            });
        }

        protected override void OnDeserialized()
        {
            // This does not call the base, because the variable type comes from the analogue mode
            // rather than from the port types.
            _inputVariableInfo = CreateInputVariableInfo(PropertyInputAnalogue.GetVariableType(((PropertyInputAnalogue)property).InputType));
        }

        private BaseVariableInfo CreateInputVariableInfo(VariableType variableType)
        {
            return new InputVariableInfo(indexInput) { NameVariable = title, TypeVariable = variableType };
        }

        private void UpdateParameterValues(PropertyInputAnalogue property)
        {
            // Enum values are written as their decimal numbers. Floats are written in invariant
            // culture, so 0.5 becomes 0.5 and not 0,5 in any locale.
            _inM.Value = Enum.Format(typeof(TypeInputEnum), property.InputType, "D");
            _inT.Value = Enum.Format(typeof(EnumTypeSensor), property.SensorType, "D");
            _fTau.Value = ToParameterText(property.Filter);
            _ainL.Value = ToParameterText(property.MinMeasuring);
            _ainH.Value = ToParameterText(property.MaxMeasuring);
            // Only Level1 reaches the device, as the threshold parameter. Level0 has no Parameter.
            _plcL.Value = ToParameterText(property.Level1);
            _aRes.Value = ToParameterText(property.ResistanceInput);
            _dSel.Value = ToParameterText(property.DotValue);
        }

        private static string ToParameterText(ValueProperty value) => Convert.ToString(value.Value, CultureInfo.InvariantCulture);

        [Serializable]
        public class PropertyInputAnalogue : PropertyElement
        {
            private TypeInputEnum _inputType;
            /// <summary>
            /// The create path never sets the sensor type, so a new input starts with Current.
            /// </summary>
            private EnumTypeSensor _sensorType = EnumTypeSensor.Current;
            private ValuePropertyEx _filter;
            private ValuePropertyEx _minMeasuring;
            private ValuePropertyEx _maxMeasuring;
            private ValuePropertyEx _level0;
            private ValuePropertyEx _level1;
            private ValuePropertyEx _resistanceInput;
            private ValuePropertyEx _dotValue;

            public PropertyInputAnalogue()
            {
            }

            /// <summary>
            /// Вход с выводом BOOL начинает как дискретный, иначе - как аналоговый.
            /// </summary>
            internal PropertyInputAnalogue(Element element, InOutDescription inputDescription) : base(element, (string)null)
            {
                // A Bool pin starts the input in discrete mode; any other pin type starts it in
                // analogue mode.
                _inputType = inputDescription.PinType == VariableType.Bool ? TypeInputEnum.Discret : TypeInputEnum.Analogue;
                // Defaults are filter 1, measuring range 0..100, thresholds 30 and 70, resistance
                // 100 and 0 decimal places.
                Init(1f, 0f, 100f, 30f, 70f, 100f, 0);
            }

            internal PropertyInputAnalogue(Element element, ElementInputAnalogSnapshot snapshot)
                : base(element, snapshot.ElementInputSnapshot.ElementSnapshot)
            {
                _inputType = snapshot.InputType;
                _sensorType = snapshot.SensorType;
                Init(snapshot.FilterValue, snapshot.MinMeasuring, snapshot.MaxMeasuring, snapshot.Level0, snapshot.Level1,
                    snapshot.ResistanceInput, snapshot.DotValue);
            }

            private void Init(float filter, float minMeasuring, float maxMeasuring, float level0, float level1, float resistance, int dot)
            {
                // Each value carries its bounds: filter 0..65, measuring limits ±9999, thresholds
                // 0..100, resistance 0..9999, decimal places 0..3.
                _filter = new ValuePropertyEx(filter, 0f, 65f);
                _minMeasuring = new ValuePropertyEx(minMeasuring, -9999f, 9999f);
                _maxMeasuring = new ValuePropertyEx(maxMeasuring, -9999f, 9999f);
                _level0 = new ValuePropertyEx(level0, 0f, 100f);
                _level1 = new ValuePropertyEx(level1, 0f, 100f);
                _resistanceInput = new ValuePropertyEx(resistance, 0f, 9999f);
                _dotValue = new ValuePropertyEx(dot, 0, 3);
            }

            [MyCategory("String55")]
            [MyDisplayName("String257")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [RefreshProperties(RefreshProperties.All)]
            public TypeInputEnum InputType
            {
                get => _inputType;
                set
                {
                    var oldValue = _inputType;
                    // If SetTypePort refuses because a line is attached, nothing changes and no
                    // events are raised. Otherwise the port and variable are already retyped
                    // before the field is updated.
                    if (!SetTypePort(value))
                        return;
                    _inputType = value;
                    ((ElementInputAnalogue)ParentElement)._inM.Value = Enum.Format(typeof(TypeInputEnum), value, "D");
                    // The change event comes first and the variable-type-changing notice second,
                    // and the notice receives the previous mode.
                    OnPropertyChanged(nameof(InputType));
                    OnPropertyVariableTypeChanging(nameof(InputType), oldValue);
                }
            }

            [MyCategory("String55")]
            [MyDisplayName("String259")]
            [TypeConverter(typeof(EnumTypeConverter))]
            [RefreshProperties(RefreshProperties.All)]
            [ModeLead(TypeInputEnum.Analogue)]
            public EnumTypeSensor SensorType
            {
                get => _sensorType;
                set
                {
                    // Any sensor type is accepted without checks, and the device parameter text is
                    // updated at once.
                    _sensorType = value;
                    ((ElementInputAnalogue)ParentElement)._inT.Value = Enum.Format(typeof(EnumTypeSensor), value, "D");
                    OnPropertyChanged(nameof(SensorType));
                }
            }

            [MyCategory("String55")]
            [MyDisplayName("String262")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Analogue)]
            public ValuePropertyEx Filter
            {
                get => _filter;
                set => _filter = value;
            }

            [MyCategory("String55")]
            [MyDisplayName("String263")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Analogue)]
            public ValuePropertyEx MinMeasuring
            {
                get => _minMeasuring;
                set => _minMeasuring = value;
            }

            [MyCategory("String55")]
            [MyDisplayName("String264")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Analogue)]
            public ValuePropertyEx MaxMeasuring
            {
                get => _maxMeasuring;
                set => _maxMeasuring = value;
            }

            [MyCategory("String55")]
            [MyDisplayName("String271")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Discret)]
            public ValuePropertyEx Level0
            {
                get => _level0;
                set => _level0 = value;
            }

            [MyCategory("String55")]
            [MyDisplayName("String265")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Discret)]
            public ValuePropertyEx Level1
            {
                get => _level1;
                set => _level1 = value;
            }

            [MyCategory("String55")]
            [MyDisplayName("String268")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Analogue)]
            public ValuePropertyEx ResistanceInput
            {
                get => _resistanceInput;
                set => _resistanceInput = value;
            }

            [MyCategory("String55")]
            [MyDisplayName("String269")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Analogue)]
            public ValuePropertyEx DotValue
            {
                get => _dotValue;
                set => _dotValue = value;
            }

            /// <summary>
            /// Аналоговый вход даёт REAL, дискретный - BOOL.
            /// </summary>
            internal static VariableType GetVariableType(TypeInputEnum inputType) =>
                inputType == TypeInputEnum.Discret ? VariableType.Bool : VariableType.REAL;

            /// <summary>
            /// Тип вывода меняется, только пока к нему не подключена линия.
            /// </summary>
            private bool SetTypePort(TypeInputEnum inputType)
            {
                var ports = ParentElement.Ports;
                // An element with no ports cannot be retyped, so this throws
                // InvalidOperationException.
                if (ports == null || ports.ChildrenCount(null) <= 0)
                    throw new InvalidOperationException(Resources.ElementDoesNotHavePort);
                // The first child port is treated as the input's output port.
                var port = (PortConnection)ports.GetChildAt(0);
                // If any line is plugged in, a warning is shown and the mode stays as it was.
                if (port.Plugs != null && port.Plugs.Count > 0)
                {
                    Jalmenex.MessageBox.MessageBoxEx.Show(Resources.String198, Resources.String160,
                        image: JalmenexSystemImages.Exclamation);
                    return false;
                }

                var variableType = GetVariableType(inputType);
                // The port line type and the variable descriptor are changed together. For
                // example, switching to Discret makes both Bool.
                port.TypeLine = new PrimitivePortDataType(variableType);
                ((ElementInputAnalogue)ParentElement)._inputVariableInfo.TypeVariable = variableType;
                return true;
            }

            /// <summary>
            /// Свойство видно только в режиме входа, к которому оно относится.
            /// </summary>
            internal override sealed bool IsBrowsableProperty(System.Reflection.PropertyInfo prInfo)
            {
                var modeLead = (ModeLeadAttribute)Attribute.GetCustomAttribute(prInfo, typeof(ModeLeadAttribute));
                // A property with no ModeLead follows the base rule alone. For example, Level1 is
                // hidden while InputType is Analogue, and Filter is hidden in discrete mode.
                return base.IsBrowsableProperty(prInfo) && (modeLead == null || modeLead.TypeLead == InputType);
            }
        }
    }
}
