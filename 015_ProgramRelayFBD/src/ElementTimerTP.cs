/*
 * Defines the pulse timer by binding ElementTimer to FB.TP and the String134 descriptor; a new
 * element gets a setpoint of 1 second. ElementTpSnapshot carries the setpoint as ImpulseTime plus
 * its TimeScale. CreateSnapshot writes both from TimerProperty, and FromSnapshot builds the
 * property from them before calling InitializeBySnapshot on the inner element snapshot.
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
    /// Таймер импульса: по фронту входа I выход Q включается на время T.
    /// </summary>
    [Serializable]
    public sealed class ElementTimerTP : ElementTimer
    {
        public ElementTimerTP() { }

        public ElementTimerTP(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, FB.TP, Resources.String134)
        {
            property = new Property(this, 1f, TimeScale.Sec);
        }

        private ElementTimerTP(ElementTpSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementBlockSnapshot, buildDirector)
        {
            property = new Property(this, snapshot.ElementBlockSnapshot.ElementSnapshot, snapshot.ImpulseTime, snapshot.TimeScale);
        }

        internal static ElementTimerTP FromSnapshot(ElementTpSnapshot snapshot)
        {
            // Restoring takes the TP director from FunctionalBlocksDirector instead of a director
            // passed in by the caller, so the caller supplies only the snapshot.
            var element = new ElementTimerTP(snapshot, FunctionalBlocksDirector.From<ElementTimerTP>());
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        public ElementTpSnapshot CreateSnapshot()
        {
            return new ElementTpSnapshot(CreateElementBlockSnapshot(), Convert.ToSingle(TimerProperty.Time.Value), TimerProperty.Scale);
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
            [MyDisplayName("String133")]
            [TypeConverter(typeof(ValueTypeConverter))]
            public override ValuePropertyScale Time
            {
                get => base.Time;
                set => base.Time = value;
            }
        }
    }
}
