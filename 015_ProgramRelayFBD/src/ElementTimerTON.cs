/*
 * Defines the on-delay timer by binding ElementTimer to FB.TON and the String125 descriptor. A new
 * element starts with a time of 1 in seconds. Saving and loading go through ElementTonSnapshot:
 * CreateSnapshot converts Time.Value to float and adds the scale. FromSnapshot hands the same two
 * values, read back as ImpulseTime and TimeScale, to the nested property.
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
    /// Таймер задержки включения: выход Q включается, когда вход I включён дольше времени Ton.
    /// </summary>
    [Serializable]
    public sealed class ElementTimerTON : ElementTimer
    {
        public ElementTimerTON() { }

        public ElementTimerTON(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, FB.TON, Resources.String125)
        {
            // The default setpoint is the value 1 with TimeScale.Sec; PropertyTimer sets this
            // scale on its new time object.
            property = new Property(this, 1f, TimeScale.Sec);
        }

        private ElementTimerTON(ElementTonSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementBlockSnapshot, buildDirector)
        {
            property = new Property(this, snapshot.ElementBlockSnapshot.ElementSnapshot, snapshot.ImpulseTime, snapshot.TimeScale);
        }

        internal static ElementTimerTON FromSnapshot(ElementTonSnapshot snapshot)
        {
            // Restoring uses the TON director from FunctionalBlocksDirector, so callers of
            // FromSnapshot supply only the snapshot.
            var element = new ElementTimerTON(snapshot, FunctionalBlocksDirector.From<ElementTimerTON>());
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        public ElementTonSnapshot CreateSnapshot()
        {
            return new ElementTonSnapshot(CreateElementBlockSnapshot(), Convert.ToSingle(TimerProperty.Time.Value), TimerProperty.Scale);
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
            [MyDisplayName("String126")]
            [TypeConverter(typeof(ValueTypeConverter))]
            public override ValuePropertyScale Time
            {
                get => base.Time;
                set => base.Time = value;
            }
        }
    }
}
