/*
 * Models a real-time clock element whose property object holds an on time and an off time, each a
 * ValuePropertyClock with a mask. The dates and masks go into an ElementClockSnapshot and come
 * back through the snapshot constructor. On build, both times are pushed as packed int constants,
 * on time first. BuildClock then generates the block code with a current time and adds the block
 * to the program code. That time comes from the simulator when the compiler is a BaseCompiler with
 * simulator mode on, and from the system clock otherwise. Protected constructors and the virtual
 * BuildClock let a derived element supply its own director, descriptor, block kind and clock step.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Часы реального времени: выход Q включён от времени включения до времени выключения.
    /// </summary>
    [Serializable]
    public class ElementClock : ElementBlock, IBuilderContract
    {
        public ElementClock() { }

        public ElementClock(string title, FB typeFB)
            : this(title, FunctionalBlocksDirector.From<ElementClock>(), typeFB, Resources.String106)
        {
        }

        protected ElementClock(string title, ElementBaseDirector buildDirector, FB typeFB, string descriptor)
            : base(title, buildDirector, new NPointF(), false, typeFB)
        {
            this.descriptor = descriptor;
            groupName = Resources.String101;
            // A new clock defaults to 08:00 on and 17:00 off, both on the day the element is
            // created.
            property = new PropertyClock(this, DateTime.Today.AddHours(8), DateTime.Today.AddHours(17));
        }

        protected ElementClock(ElementClockSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementBlockSnapshot, buildDirector)
        {
            groupName = Resources.String101;
            property = new PropertyClock(this, snapshot);
        }

        internal static ElementClock FromSnapshot(ElementClockSnapshot snapshot)
        {
            var element = new ElementClock(snapshot, FunctionalBlocksDirector.From<ElementClock>());
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        /// <summary>
        /// Both constructors that take data put a PropertyClock into property, and this cast relies
        /// on that.
        /// </summary>
        internal PropertyClock ClockProperty => (PropertyClock)property;

        public ElementClockSnapshot CreateSnapshot() => new ElementClockSnapshot(CreateElementBlockSnapshot(),
            ClockProperty.TimeOn.Date, ClockProperty.TimeOff.Date, ClockProperty.TimeOn.Mask, ClockProperty.TimeOff.Mask);

        /// <summary>
        /// Время включения и время выключения кладутся упакованными вместе с их масками.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            BuildConstant(program, (int)ClockProperty.TimeOn.ConvertToInt32());
            BuildConstant(program, (int)ClockProperty.TimeOff.ConvertToInt32());
            // Only a BaseCompiler with simulator mode enabled supplies its own date and time; any
            // other compiler, or simulator mode off, uses DateTime.Now.
            BuildClock(program, compiler is DomainLayer.Compilers.BaseCompiler simulation && simulation.GetSimulatorModeEnabled()
                ? simulation.GetSimulatorDateTime() : DateTime.Now);
        }

        protected virtual void BuildClock(ProgramCode program, DateTime now)
        {
            // The current time is the only argument, and the block is added by its kind, not by an
            // instance.
            Methods.Blocks[typeFB].Invoke(program, new object[] { now });
            program.AddFunctionalBlockToCode(typeFB);
        }

        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            // Throws NotSupportedException for every property name, with the name in the message.
            throw new NotSupportedException(string.Format(Resources.String473, nameProperty));
        }

        public int IdFB => (int)typeFB;

        [Serializable]
        internal class PropertyClock : PropertyElement
        {
            private ValuePropertyClock _timeOn;
            private ValuePropertyClock _timeOff;

            public PropertyClock() { }

            internal PropertyClock(Element element, DateTime timeOn, DateTime timeOff) : base(element)
            {
                _timeOn = new ValuePropertyClock(timeOn, true);
                _timeOff = new ValuePropertyClock(timeOff, true);
            }

            internal PropertyClock(Element element, ElementClockSnapshot snapshot)
                : base(element, snapshot.ElementBlockSnapshot.ElementSnapshot)
            {
                // The object initializer sets the masks after construction, so the saved masks
                // replace whatever the constructor gave.
                _timeOn = new ValuePropertyClock(snapshot.TimeOn, true) { Mask = snapshot.TimeOnMask };
                _timeOff = new ValuePropertyClock(snapshot.TimeOff, true) { Mask = snapshot.TimeOffMask };
            }

            [MyCategory("String55")]
            [MyDisplayName("String107")]
            [Editor(typeof(ClockEditor), typeof(UITypeEditor))]
            public ValuePropertyClock TimeOn
            {
                get => _timeOn;
                set => _timeOn = value;
            }

            [MyCategory("String55")]
            [MyDisplayName("String108")]
            [Editor(typeof(ClockEditor), typeof(UITypeEditor))]
            public ValuePropertyClock TimeOff
            {
                get => _timeOff;
                set => _timeOff = value;
            }

            public override object Clone()
            {
                // Both clock values are cloned, so editing the copy's times does not change this
                // element's times.
                var clone = (PropertyClock)base.Clone();
                clone._timeOn = (ValuePropertyClock)_timeOn.Clone();
                clone._timeOff = (ValuePropertyClock)_timeOff.Clone();
                return clone;
            }
        }
    }
}
