/*
 * Holds what the three single-setpoint timers share. Each subclass passes its FB code and
 * descriptor and assigns its own PropertyTimer subclass; this base turns that property's time into
 * milliseconds and emits the timer. At build time the element looks up its block instance in the
 * program and pushes the setpoint as an int constant. It then invokes the simulator method with
 * the instance id and the compiler's simulator time, and finally adds the instance to the code.
 * The property keeps the time value and its display scale together, passing every new scale to the
 * time object.
 */
using System;
using System.ComponentModel;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.General;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Таймер с одной уставкой времени: импульс (TP), задержка включения (TON) и задержка
    /// выключения (TOF).
    /// </summary>
    [Serializable]
    public abstract class ElementTimer : ElementBlock, IBuilderContract
    {
        protected ElementTimer() { }

        protected ElementTimer(string title, ElementBaseDirector buildDirector, FB typeFB, string descriptor)
            : base(title, buildDirector, new NPointF(), false, typeFB)
        {
            this.descriptor = descriptor;
            groupName = Resources.String101;
        }

        protected ElementTimer(ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot, buildDirector)
        {
            groupName = Resources.String101;
        }

        /// <summary>
        /// The cast holds because the shown subclasses assign a Property derived from
        /// PropertyTimer; any other property type here would throw InvalidCastException.
        /// </summary>
        internal PropertyTimer TimerProperty => (PropertyTimer)property;

        /// <summary>
        /// Уставка времени в миллисекундах.
        /// </summary>
        internal uint TimeMs => TimerProperty.Time.GetValueMs();

        /// <summary>
        /// Сначала вход I, затем уставка; выход Q остаётся в стеке.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var instance = program.GetBlockInstanceForElement(this, typeFB);
            // Emitting the setpoint before the invoke and the instance call is what places it
            // after input I. TimeMs is cast from uint to int for BuildConstant.
            BuildConstant(program, (int)TimeMs);
            Methods.Blocks[typeFB].Invoke(program, new object[] { instance.InstanceId, compiler.GetSimulatorTime() });
            program.AddFunctionalBlockToCode(instance);
        }

        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            // Every property name is refused with NotSupportedException, and the requested name is
            // put into the message.
            throw new NotSupportedException(string.Format(Resources.String473, nameProperty));
        }

        public int IdFB => (int)typeFB;

        /// <summary>
        /// Свойства таймера: время и единица, в которой оно показывается.
        /// </summary>
        [Serializable]
        internal class PropertyTimer : PropertyElement
        {
            private ValuePropertyScale _time;
            private TimeScale _scale;

            public PropertyTimer() { }

            internal PropertyTimer(Element element, float time, TimeScale scale) : base(element)
            {
                // _time must exist before Scale is assigned, because the Scale setter calls
                // _time.SetScale; the parameterless constructor leaves _time null.
                _time = new ValuePropertyScale(time, 0f, 65535f);
                Scale = scale;
            }

            internal PropertyTimer(Element element, ElementSnapshot snapshot, float time, TimeScale scale)
                : base(element, snapshot)
            {
                _time = new ValuePropertyScale(time, 0f, 65535f);
                Scale = scale;
            }

            [Browsable(false)]
            public virtual ValuePropertyScale Time
            {
                get => _time;
                set => _time = value;
            }

            [MyCategory("String55")]
            [MyDisplayName("String128")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [RefreshProperties(RefreshProperties.All)]
            public TimeScale Scale
            {
                get => _scale;
                set
                {
                    _scale = value;
                    _time.SetScale(value);
                    OnPropertyChanged(nameof(Scale));
                }
            }

            public override object Clone()
            {
                // Replacing the clone's _time with a copy means the clone and the original no
                // longer hold the same ValuePropertyScale object.
                var clone = (PropertyTimer)base.Clone();
                clone._time = (ValuePropertyScale)_time.Clone();
                return clone;
            }
        }
    }
}
