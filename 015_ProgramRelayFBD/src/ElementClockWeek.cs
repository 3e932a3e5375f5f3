/*
 * Adds a set of weekdays to the base real-time clock element. The set is a bit mask held in a
 * nested property object, and the clock only runs on the days in that mask. A new element starts
 * at 08:00 on, 17:00 off, Monday to Friday. A snapshot restores the mask, and CreateSnapshot
 * writes it back next to the base clock snapshot. When code is generated, the mask is pushed as a
 * constant and then the base clock emits its own steps.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Недельные часы: часы реального времени, которые работают только в выбранные дни недели.
    /// </summary>
    [Serializable]
    public sealed class ElementClockWeek : ElementClock
    {
        /// <summary>
        /// Дни недели; бит 0x01 не используется.
        /// </summary>
        [Flags]
        public enum Week
        {
            /// <summary>
            /// Each day takes one bit from 0x02 up to 0x80. For example, Monday|Friday is 0x02|0x20
            /// = 0x22.
            /// </summary>
            Monday = 0x02,
            Tuesday = 0x04,
            Wednesday = 0x08,
            Thursday = 0x10,
            Friday = 0x20,
            Saturday = 0x40,
            Sunday = 0x80
        }

        public ElementClockWeek() { }

        public ElementClockWeek(string title, FB typeFB)
            : base(title, FunctionalBlocksDirector.From<ElementClock>(), typeFB, Resources.String109)
        {
            // The on and off times are taken on today's date. The default mask Monday..Friday sums
            // to 0x02+0x04+0x08+0x10+0x20 = 0x3E.
            property = new PropertyClockWeek(this, DateTime.Today.AddHours(8), DateTime.Today.AddHours(17),
                Week.Monday | Week.Tuesday | Week.Wednesday | Week.Thursday | Week.Friday);
        }

        private ElementClockWeek(ElementClockWeekSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementClockSnapshot, buildDirector)
        {
            // The base constructor has already restored the clock part from the nested clock
            // snapshot. This property also takes its week mask from the outer snapshot.
            property = new PropertyClockWeek(this, snapshot);
        }

        internal static ElementClockWeek FromSnapshot(ElementClockWeekSnapshot snapshot)
        {
            var element = new ElementClockWeek(snapshot, FunctionalBlocksDirector.From<ElementClock>());
            // InitializeBySnapshot needs the innermost ElementSnapshot, so it is reached through
            // the clock and block snapshot layers.
            element.InitializeBySnapshot(snapshot.ElementClockSnapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        public new ElementClockWeekSnapshot CreateSnapshot() =>
            new ElementClockWeekSnapshot(base.CreateSnapshot(), (Week)((PropertyClockWeek)property).Days.Value);

        /// <summary>
        /// После времён включения и выключения кладётся маска дней недели.
        /// </summary>
        protected override void BuildClock(ProgramCode program, DateTime now)
        {
            // The mask constant is emitted before base.BuildClock runs. Moving it after the base
            // call would change where the mask sits in the generated code.
            BuildConstant(program, (int)((PropertyClockWeek)property).Days.Value);
            base.BuildClock(program, now);
        }

        [Serializable]
        private sealed class PropertyClockWeek : PropertyClock
        {
            /// <summary>
            /// Holds the weekday mask. The Editor attribute on Days lets the property grid edit it
            /// through MaskWeekEditor.
            /// </summary>
            private ValuePropertyWeek _days;

            /// <summary>
            /// This constructor leaves _days null until Days is assigned.
            /// </summary>
            public PropertyClockWeek() { }

            internal PropertyClockWeek(Element element, DateTime timeOn, DateTime timeOff, Week days)
                : base(element, timeOn, timeOff)
            {
                _days = new ValuePropertyWeek(days);
            }

            internal PropertyClockWeek(Element element, ElementClockWeekSnapshot snapshot)
                : base(element, snapshot.ElementClockSnapshot)
            {
                _days = new ValuePropertyWeek(snapshot.Week);
            }

            [MyCategory("String55")]
            [MyDisplayName("String110")]
            [Editor(typeof(MaskWeekEditor), typeof(UITypeEditor))]
            public ValuePropertyWeek Days
            {
                get => _days;
                set => _days = value;
            }

            public override object Clone()
            {
                var clone = (PropertyClockWeek)base.Clone();
                // _days is cloned on its own, so the clone holds a separate mask object rather
                // than this instance's one.
                clone._days = (ValuePropertyWeek)_days.Clone();
                return clone;
            }
        }
    }
}
