/*
 * Implements a physical output element that can act as an analogue output or as a discrete output
 * in a chosen mode, including PWM. Four device parameters (POU, out.m, tHP, t.L) are bound to the
 * analogue output index. The nested property class keeps those parameters and the port's data type
 * in step with what the user picks. Create and FromSnapshot follow the same order: build the
 * instance, build the property, create the output variable info, attach the property, initialize,
 * then copy property values into the parameters. GetConfigurationParameters and ValidateParameters
 * expose those parameters to device communication according to the current output type.
 */
using Nevron.Diagram;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Attributes;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace ProgramRelayFBD
{
    [Serializable]
    public class ElementOutputAnalogue : ElementOutput, IConfigurationParameters
    {
        /// <summary>
        /// Device parameters addressed by indexAnaloque; the property setters and
        /// UpdateParameterValues keep their Value strings current.
        /// </summary>
        private Parameter pou;
        private Parameter out_m;
        private Parameter thp;
        private Parameter t_L;
        /// <summary>
        /// Index among analogue outputs, separate from indexOutput, which the output variable info
        /// and snapshot use.
        /// </summary>
        private int indexAnaloque;
        public int IndexAnaloque => this.indexAnaloque;

        public ElementOutputAnalogue()
        {
        }

        protected ElementOutputAnalogue(
          string title,
          string description,
          int indexOutput,
          int indexAnaloqueOutput,
          NPointF pointTopLeft,
          ElementBaseDirector buildDirector,
          int orderExecution = -1)
          : base(title, description, indexOutput, pointTopLeft, buildDirector, orderExecution)
        {
            this.indexAnaloque = indexAnaloqueOutput;
            // Each parameter gets a device name, the value type it holds, this output's analogue
            // index and a resource description.
            this.pou = new Parameter("POU", typeof(TypeOutputEnum), indexAnaloqueOutput, Resources.String278, false);
            this.out_m = new Parameter("out.m", typeof(ModeDiscreteOutput), indexAnaloqueOutput, Resources.String280, false);
            this.thp = new Parameter("tHP", typeof(ushort), indexAnaloqueOutput, Resources.String285, false);
            this.t_L = new Parameter("t.L", typeof(ushort), indexAnaloqueOutput, Resources.String286, false);
        }

        protected ElementOutputAnalogue(
          InOutDescription outputDescription,
          int indexOutput,
          int indexAnaloqueOutput,
          NPointF pointTopLeft,
          ElementBaseDirector buildDirector)
          : this(outputDescription.Title, outputDescription.Description, indexOutput, indexAnaloqueOutput, pointTopLeft, buildDirector, -1)
        {
        }

        private ElementOutputAnalogue(
          ElementOutputAnalogSnapshot snapshot,
          ElementBaseDirector buildDirector)
          : base(snapshot.ElementOutputSnapshot, buildDirector)
        {
            // Snapshots carry no default value, so it is fixed at 0 as in Create.
            this.defaultValue = 0;
            this.indexAnaloque = snapshot.ParameterIndex;
            this.pou = new Parameter("POU", typeof(TypeOutputEnum), this.indexAnaloque, Resources.String278, false);
            this.out_m = new Parameter("out.m", typeof(ModeDiscreteOutput), this.indexAnaloque, Resources.String280, false);
            this.thp = new Parameter("tHP", typeof(ushort), this.indexAnaloque, Resources.String285, false);
            this.t_L = new Parameter("t.L", typeof(ushort), this.indexAnaloque, Resources.String286, false);
        }

        public static ElementOutputAnalogue Create(
          InOutDescription outputDescription,
          int indexOutput,
          int indexAnaloqueOutput,
          NPointF pointTopLeft,
          ElementBaseDirector buildDirector)
        {
            // defaultValue is set through the initializer, after the constructor chain has run.
            ElementOutputAnalogue elementOutputAnalogue = new ElementOutputAnalogue(outputDescription, indexOutput, indexAnaloqueOutput, pointTopLeft, buildDirector)
            {
                defaultValue = 0
            };
            // The property is built from the description, so the output type follows the pin type:
            // Bool means discrete, anything else means analogue.
            ElementOutputAnalogue.PropertyOutputAnalogue pr = new ElementOutputAnalogue.PropertyOutputAnalogue(elementOutputAnalogue, outputDescription);
            // The output variable info must exist before the property is used, because SetTypePort
            // writes its TypeVariable.
            elementOutputAnalogue._outputVariableInfo = elementOutputAnalogue.CreateOutputVariableInfo(ElementOutputAnalogue.PropertyOutputAnalogue.GetVariableType(pr.OutputType, pr.TypeDiscrete));
            elementOutputAnalogue.property = pr;
            elementOutputAnalogue.Initialize(null);
            // Runs last, so the parameters mirror the property values the element ends up with.
            elementOutputAnalogue.UpdateParameterValues(pr);
            return elementOutputAnalogue;
        }

        internal static ElementOutputAnalogue FromSnapshot(
          ElementOutputAnalogSnapshot snapshot)
        {
            VariableType variableType = ElementOutputAnalogue.PropertyOutputAnalogue.GetVariableType(snapshot.OutputType, snapshot.DiscreteModeType);
            // The director's pin type is derived from the saved output type and discrete mode, so
            // a restored port matches what was saved.
            InputOutputDirector buildDirector = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, snapshot.ElementOutputSnapshot.ElementSnapshot.FontSize, new VariableType?(variableType), null, 10f);
            ElementOutputAnalogue elementOutputAnalogue = new ElementOutputAnalogue(snapshot, buildDirector);
            ElementOutputAnalogue.PropertyOutputAnalogue pr = new ElementOutputAnalogue.PropertyOutputAnalogue(elementOutputAnalogue, snapshot);
            elementOutputAnalogue._outputVariableInfo = elementOutputAnalogue.CreateOutputVariableInfo(variableType);
            elementOutputAnalogue.property = pr;
            // Restores the base element state from the saved element snapshot after the property
            // and variable info are attached.
            elementOutputAnalogue.InitializeBySnapshot(snapshot.ElementOutputSnapshot.ElementSnapshot, null);
            elementOutputAnalogue.UpdateParameterValues(pr);
            return elementOutputAnalogue;
        }

        internal ElementOutputAnalogSnapshot CreateSnapshot()
        {
            ElementOutputAnalogue.PropertyOutputAnalogue property = (ElementOutputAnalogue.PropertyOutputAnalogue)this.property;
            // Convert.ToUInt16 throws OverflowException if a PWM value lies outside 0–65535.
            return new ElementOutputAnalogSnapshot(new ElementOutputSnapshot(this.CreateElementSnapshot(), this.indexOutput, this.orderExecution), this.indexAnaloque, property.OutputType, property.TypeDiscrete, Convert.ToUInt16(property.PeriodPwm.Value), Convert.ToUInt16(property.MinimumImpulsePwm.Value), this.orderExecution);
        }

        /// <summary>
        /// Analogue outputs report no parameters. A discrete output in PWM mode reports out.m, tHP
        /// and t.L, and any other discrete mode reports only out.m. POU is never returned here and
        /// is only checked in ValidateParameters.
        /// </summary>
        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            ElementOutputAnalogue.PropertyOutputAnalogue property = (ElementOutputAnalogue.PropertyOutputAnalogue)this.Property;
            if (property.OutputType != TypeInputEnum.Discret)
                return Enumerable.Empty<IParameter>();
            return property.TypeDiscrete == ModeDiscreteOutput.PWM ? new Parameter[3]
            {
          this.out_m,
          this.thp,
          this.t_L
            } : new Parameter[1]
            {
          this.out_m
            };
        }

        public void ValidateParameters(IDeviceCommunication deviceCommunication)
        {
            // Asks the device to check POU against the values allowed for the output type.
            // Analogue accepts "2" or "1", discrete accepts "0", and any other type throws.
            switch (((ElementOutputAnalogue.PropertyOutputAnalogue)this.Property).OutputType)
            {
                case TypeInputEnum.Analogue:
                    deviceCommunication.CheckParameterValue(this.pou, new string[2]
                    {
            2.ToString(),
            1.ToString()
                    }, Resources.String284);
                    break;
                case TypeInputEnum.Discret:
                    deviceCommunication.CheckParameterValue(this.pou, new string[1]
                    {
            0.ToString()
                    }, Resources.String284);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("");
            }
        }

        protected override void OnDeserialized()
        {
            ElementOutputAnalogue.PropertyOutputAnalogue property = (ElementOutputAnalogue.PropertyOutputAnalogue)this.property;
            // Rebuilds the output variable info after deserialization from the restored property's
            // output type and mode.
            this._outputVariableInfo = this.CreateOutputVariableInfo(ElementOutputAnalogue.PropertyOutputAnalogue.GetVariableType(property.OutputType, property.TypeDiscrete));
        }

        private BaseVariableInfo CreateOutputVariableInfo(
          VariableType variableType)
        {
            // Keyed by indexOutput and named after the element title, with the type worked out by
            // the caller.
            return new OutputVariableInfo(this.indexOutput)
            {
                NameVariable = this.title,
                TypeVariable = variableType
            };
        }

        private void UpdateParameterValues(
          ElementOutputAnalogue.PropertyOutputAnalogue pr)
        {
            // The "D" format writes the enum's numeric value, so a member whose value is 1 is
            // stored as "1".
            this.out_m.Value = Enum.Format(typeof(ModeDiscreteOutput), pr.TypeDiscrete, "D");
            this.thp.Value = pr.PeriodPwm.ToString();
            this.t_L.Value = pr.MinimumImpulsePwm.ToString();
        }

        /// <summary>
        /// Holds the user-editable output settings. Changing type or mode retypes the port, and the
        /// browsability rules hide settings that don't apply to the current type and mode.
        /// </summary>
        [Serializable]
        public class PropertyOutputAnalogue : PropertyElement
        {
            /// <summary>
            /// Discrete is the default until a constructor or snapshot sets the type.
            /// </summary>
            private TypeInputEnum outputType = TypeInputEnum.Discret;
            private ModeDiscreteOutput typeDiscrete;
            private ValuePropertyEx periodPwm;
            private ValuePropertyEx minImpulsePwm;

            [MyCategory("String55")]
            [MyDisplayName("String281")]
            [MyDescription("String333")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [RefreshProperties(RefreshProperties.All)]
            [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(ContainersVersion = 0)]
            public TypeInputEnum OutputType
            {
                get => this.outputType;
                set
                {
                    TypeInputEnum outputType = this.outputType;
                    // SetTypePort is tried first; if it refuses because the port is connected, the
                    // stored type stays unchanged.
                    if (!this.SetTypePort(value, this.typeDiscrete))
                        return;
                    this.outputType = value;
                    this.OnPropertyChanged(nameof(OutputType));
                    // Listeners get the previous type so they can compare it with the new one.
                    this.OnPropertyVariableTypeChanging(nameof(OutputType), outputType);
                }
            }

            /// <summary>
            /// Returning false marks the value as not to be persisted or shown as modified by
            /// component-model serializers and the property grid.
            /// </summary>
            private bool ShouldSerializeOutputType() => false;

            [MyCategory("String55")]
            [MyDisplayName("String282")]
            [MyDescription("String280")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [RefreshProperties(RefreshProperties.All)]
            [ModeLead(TypeInputEnum.Discret)]
            public ModeDiscreteOutput TypeDiscrete
            {
                get => this.typeDiscrete;
                set
                {
                    ModeDiscreteOutput typeDiscrete = this.typeDiscrete;
                    // Same guard as OutputType, keeping the current output type and retyping the
                    // port for the new mode.
                    if (!this.SetTypePort(this.outputType, value))
                        return;
                    this.typeDiscrete = value;
                    ((ElementOutputAnalogue)this.ParentElement).out_m.Value = Enum.Format(typeof(ModeDiscreteOutput), value, "D");
                    // Only the variable-type change is raised here, with the previous mode.
                    this.OnPropertyVariableTypeChanging(nameof(TypeDiscrete), typeDiscrete);
                }
            }

            private bool ShouldSerializeTypeDiscrete() => false;

            [MyCategory("String55")]
            [MyDisplayName("String285")]
            [MyDescription("String338")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Discret)]
            [DiscreteOutput(ModeDiscreteOutput.PWM)]
            public ValuePropertyEx PeriodPwm
            {
                get => this.periodPwm;
                set
                {
                    // The new value is also copied to the tHP device parameter as text.
                    this.periodPwm = value;
                    ((ElementOutputAnalogue)this.ParentElement).thp.Value = value.ToString();
                }
            }

            private bool ShouldSerializePeriodPwm() => false;

            [MyCategory("String55")]
            [MyDisplayName("String286")]
            [MyDescription("String339")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [ModeLead(TypeInputEnum.Discret)]
            [DiscreteOutput(ModeDiscreteOutput.PWM)]
            public ValuePropertyEx MinimumImpulsePwm
            {
                get => this.minImpulsePwm;
                set
                {
                    // The new value is also copied to the t.L device parameter as text.
                    this.minImpulsePwm = value;
                    ((ElementOutputAnalogue)this.ParentElement).t_L.Value = value.ToString();
                }
            }

            private bool ShouldSerializeMinimumImpulsePwm() => false;

            public PropertyOutputAnalogue()
            {
            }

            public PropertyOutputAnalogue(Element element, 
                InOutDescription outputDescription)
              : base(element, (string)null)
            {
                // PWM defaults are a 1000 period and a 50 minimum impulse, both limited to
                // 0–65535. The discrete mode keeps the enum's default value.
                this.outputType = outputDescription.PinType == VariableType.Bool ? TypeInputEnum.Discret : TypeInputEnum.Analogue;
                this.periodPwm = new ValuePropertyEx((ushort)1000, (ushort)0, (ushort)65535);
                this.minImpulsePwm = new ValuePropertyEx((ushort)50, (ushort)0, (ushort)65535);
            }

            internal PropertyOutputAnalogue(
              ElementOutputAnalogue element,
              ElementOutputAnalogSnapshot elementSnapshot)
              : base(element, elementSnapshot.ElementOutputSnapshot.ElementSnapshot)
            {
                // Values are copied into the fields directly rather than through the setters, so
                // no port retyping or change events happen on restore.
                this.outputType = elementSnapshot.OutputType;
                this.typeDiscrete = elementSnapshot.DiscreteModeType;
                this.periodPwm = new ValuePropertyEx(elementSnapshot.PwmPeriod, (ushort)0, (ushort)65535);
                this.minImpulsePwm = new ValuePropertyEx(elementSnapshot.PwmMinImpulse, (ushort)0, (ushort)65535);
            }

            private bool SetTypePort(
              TypeInputEnum typeOutput,
              ModeDiscreteOutput typeDiscrete)
            {
                // Throws when the element has no ports, since port 0 is the output pin being
                // retyped.
                NPortCollection ports = this.element.Ports;
                if (ports == null || ports.ChildrenCount(null) <= 0)
                    throw new InvalidOperationException(Resources.ElementDoesNotHavePort);
                PortConnection element = (PortConnection)ports.GetChildAt(0);
                // A connected pin cannot change type, so the user is warned and the caller's
                // setter aborts.
                if (element.Plugs != null && element.Plugs.Count > 0)
                {
                    MessageBoxEx.Show(Resources.String198, Resources.String160, image: JalmenexSystemImages.Exclamation);
                    return false;
                }
                VariableType variableType = ElementOutputAnalogue.PropertyOutputAnalogue.GetVariableType(typeOutput, typeDiscrete);
                // Retypes both the port's line and the output variable info, so
                // _outputVariableInfo must already be set.
                element.TypeLine = new PrimitivePortDataType(variableType);
                ((ElementOutputAnalogue)this.element)._outputVariableInfo.TypeVariable = variableType;
                return true;
            }

            /// <summary>
            /// Only a discrete output in on/off mode carries a Bool; every other combination,
            /// including every analogue output, carries Int16.
            /// </summary>
            internal static VariableType GetVariableType(
              TypeInputEnum outputType,
              ModeDiscreteOutput typeDiscreteMode)
            {
                return outputType == TypeInputEnum.Discret && typeDiscreteMode == ModeDiscreteOutput.Discret ? VariableType.Bool : VariableType.Int16;
            }

            /// <summary>
            /// A property is shown only if the base allows it, any ModeLead attribute matches
            /// OutputType, and any DiscreteOutput attribute matches TypeDiscrete. For example,
            /// PeriodPwm appears only for a discrete output in PWM mode.
            /// </summary>
            internal override sealed bool IsBrowsableProperty(
              System.Reflection.PropertyInfo prInfo)
            {
                ModeLeadAttribute modeLeadAttribute = (ModeLeadAttribute)Attribute.GetCustomAttribute(prInfo, typeof(ModeLeadAttribute));
                DiscreteOutputAttribute discreteOutputAttribute = (DiscreteOutputAttribute)Attribute.GetCustomAttribute(prInfo, typeof(DiscreteOutputAttribute));
                if (!base.IsBrowsableProperty(prInfo))
                    return false;
                return (modeLeadAttribute == null || modeLeadAttribute.TypeLead == this.OutputType) && (discreteOutputAttribute == null || discreteOutputAttribute.Value == this.TypeDiscrete);
            }
        }
    }
}
