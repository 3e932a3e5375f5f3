/*
 * Defines the off-delay timer by binding ElementTimer to FB.TOF and the String122 descriptor, and
 * adds a property class that shows the time setpoint in the property grid. A new element starts
 * with a time of 1 in seconds. A saved element round-trips through ElementTofSnapshot:
 * CreateSnapshot stores the time value as a float together with its scale. FromSnapshot feeds
 * those two values back into the property before InitializeBySnapshot runs.
 */
using System;
using System.ComponentModel;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Таймер задержки выключения: выход Q выключается через время Toff после выключения входа I.
    /// </summary>
    [Serializable]
    public sealed class ElementTimerTOF : ElementTimer
    {
        public ElementTimerTOF() { }

        public ElementTimerTOF(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, FB.TOF, Resources.String122)
        {
            property = new Property(this, 1f, TimeScale.Sec);
        }

        private ElementTimerTOF(ElementTofSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementBlockSnapshot, buildDirector)
        {
            property = new Property(this, snapshot.ElementBlockSnapshot.ElementSnapshot, snapshot.ImpulseTime, snapshot.TimeScale);
        }

        internal static ElementTimerTOF FromSnapshot(ElementTofSnapshot snapshot)
        {
            var element = new ElementTimerTOF(snapshot, FunctionalBlocksDirector.From<ElementTimerTOF>());
            // The constructor has already built the property, so initialization from the snapshot
            // runs with the timer's time and scale in place.
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        public ElementTofSnapshot CreateSnapshot()
        {
            return new ElementTofSnapshot(CreateElementBlockSnapshot(), Convert.ToSingle(TimerProperty.Time.Value), TimerProperty.Scale);
        }

        [Serializable]
        private sealed class Property : PropertyTimer
        {
            public Property() { }

            internal Property(Element element, float time, TimeScale scale) : base(element, time, scale) { }

            internal Property(Element element, DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, float time, TimeScale scale)
                : base(element, snapshot, time, scale) { }

            [Browsable(true)]
            [MyCategory("String55")]
            [MyDisplayName("String123")]
            [TypeConverter(typeof(ValueTypeConverter))]
            public override ValuePropertyScale Time
            {
                get => base.Time;
                set => base.Time = value;
            }
        }
    }
}
