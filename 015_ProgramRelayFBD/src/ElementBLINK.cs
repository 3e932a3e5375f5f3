/*
 * Models a pulse generator element whose property object holds an on time and an off time. Each
 * time is a value limited to 0 through 65535 with its own time scale, and both are saved to and
 * restored from an ElementBlinkSnapshot together with the block snapshot. On build, the block
 * instance is looked up first and the on and off times are pushed as millisecond constants. The
 * block code is then generated with the instance id and the compiler's simulator time, and the
 * instance is added to the program code. Values requested through the builder contract are never
 * supplied, because that call throws.
 */
using System;
using System.ComponentModel;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.General;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Генератор импульсов: пока вход I включён, выход Q включён на время Th и выключен на время Tl.
    /// </summary>
    [Serializable]
    public sealed class ElementBLINK : ElementBlock, IBuilderContract
    {
        public ElementBLINK() { }

        public ElementBLINK(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, new NPointF(), false, FB.BLINK)
        {
            descriptor = Resources.String136;
            groupName = Resources.String101;
            // A new block starts at 1 with the Sec scale for both the on time and the off time.
            property = new PropertyBlink(this, 1f, TimeScale.Sec, 1f, TimeScale.Sec);
        }

        private ElementBLINK(ElementBlinkSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementBlockSnapshot, buildDirector)
        {
            groupName = Resources.String101;
            property = new PropertyBlink(this, snapshot.TimeOn, snapshot.TimeOnScale, snapshot.TimeOff, snapshot.TimeOffScale,
                snapshot.ElementBlockSnapshot.ElementSnapshot);
        }

        internal static ElementBLINK FromSnapshot(ElementBlinkSnapshot snapshot)
        {
            // The director comes from FunctionalBlocksDirector for this type, and
            // InitializeBySnapshot runs after the constructor has restored the times from the
            // snapshot.
            var element = new ElementBLINK(snapshot, FunctionalBlocksDirector.From<ElementBLINK>());
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        public ElementBlinkSnapshot CreateSnapshot()
        {
            var blink = (PropertyBlink)property;
            // The times are stored as float values with their scales kept beside them, so the
            // snapshot constructor can rebuild both.
            return new ElementBlinkSnapshot(CreateElementBlockSnapshot(), Convert.ToSingle(blink.TimeOn.Value), blink.TimeOnScale,
                Convert.ToSingle(blink.TimeOff.Value), blink.TimeOffScale);
        }

        /// <summary>
        /// Сначала вход I, затем время включения и время выключения в миллисекундах.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var blink = (PropertyBlink)property;
            var instance = program.GetBlockInstanceForElement(this, FB.BLINK);
            // Constants go in the order on time, then off time. If GetValueMs returns a fraction,
            // the int cast drops it toward zero, so 2.7 becomes 2.
            BuildConstant(program, (int)blink.TimeOn.GetValueMs());
            BuildConstant(program, (int)blink.TimeOff.GetValueMs());
            Methods.Blocks[FB.BLINK].Invoke(program, new object[] { instance.InstanceId, compiler.GetSimulatorTime() });
            program.AddFunctionalBlockToCode(instance);
        }

        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            // Throws NotSupportedException for every property name, with the name put into the
            // message.
            throw new NotSupportedException(string.Format(Resources.String473, nameProperty));
        }

        public int IdFB => (int)typeFB;

        [Serializable]
        private sealed class PropertyBlink : PropertyElement
        {
            private ValuePropertyScale _timeOn;
            private TimeScale _timeOnScale;
            private ValuePropertyScale _timeOff;
            private TimeScale _timeOffScale;

            public PropertyBlink() { }

            internal PropertyBlink(Element element, float timeOn, TimeScale timeOnScale, float timeOff, TimeScale timeOffScale)
                : base(element)
            {
                Init(timeOn, timeOnScale, timeOff, timeOffScale);
            }

            internal PropertyBlink(Element element, float timeOn, TimeScale timeOnScale, float timeOff, TimeScale timeOffScale,
                ElementSnapshot snapshot)
                : base(element, snapshot)
            {
                Init(timeOn, timeOnScale, timeOff, timeOffScale);
            }

            private void Init(float timeOn, TimeScale timeOnScale, float timeOff, TimeScale timeOffScale)
            {
                // Both value objects must exist before the scale setters below run, because each
                // setter calls SetScale on its value; swapping these steps would throw a
                // NullReferenceException.
                _timeOn = new ValuePropertyScale(timeOn, 0f, 65535f);
                _timeOff = new ValuePropertyScale(timeOff, 0f, 65535f);
                TimeOnScale = timeOnScale;
                TimeOffScale = timeOffScale;
            }

            [MyCategory("String55")]
            [MyDisplayName("String78")]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValuePropertyScale TimeOn
            {
                get => _timeOn;
                set => _timeOn = value;
            }

            [MyCategory("String55")]
            [MyDisplayName("String137")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [RefreshProperties(RefreshProperties.All)]
            public TimeScale TimeOnScale
            {
                get => _timeOnScale;
                set
                {
                    // Storing the scale, rescaling the value and raising the change event go
                    // together. RefreshProperties.All makes a property grid redraw every property,
                    // so the shown on time follows the new scale.
                    _timeOnScale = value;
                    _timeOn.SetScale(value);
                    OnPropertyChanged(nameof(TimeOnScale));
                }
            }

            [MyCategory("String55")]
            [MyDisplayName("String79")]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValuePropertyScale TimeOff
            {
                get => _timeOff;
                set => _timeOff = value;
            }

            [MyCategory("String55")]
            [MyDisplayName("String138")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [RefreshProperties(RefreshProperties.All)]
            public TimeScale TimeOffScale
            {
                get => _timeOffScale;
                set
                {
                    // Same steps as TimeOnScale, applied to the off time.
                    _timeOffScale = value;
                    _timeOff.SetScale(value);
                    OnPropertyChanged(nameof(TimeOffScale));
                }
            }

            public override object Clone()
            {
                // The two value objects are replaced by their own clones, so changing a time on
                // the copy leaves the original's times as they were.
                var clone = (PropertyBlink)base.Clone();
                clone._timeOn = (ValuePropertyScale)_timeOn.Clone();
                clone._timeOff = (ValuePropertyScale)_timeOff.Clone();
                return clone;
            }
        }
    }
}
