/*
 * Mutable simulation settings keyed by UniqueId: cycle time, maximum cycle, scale, enabled flag
 * and the minimum-cycle arbiter. The scaled values use integer division by the scale's numeric
 * value; for example, a scale value of 10 turns 105 into 10.
 */
using System;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public class SimulationParameters : Entity<Guid>
    {
        public SimulationParameters(Guid uniqueId)
        {
            UniqueId = uniqueId;
        }

        public Guid UniqueId { get; }

        internal ScaleTimeCycle ScaleTimeCycle { get; set; } = ScaleTimeCycle.Ms;

        internal uint ValueCycleMs { get; set; } = 100;

        internal uint ValueCycleMsWithScale => ValueCycleMs / (uint)ScaleTimeCycle;

        internal ICycleTimeArbiter ElementWithMinCycleTime { get; set; }

        internal uint MaxTimeCycle { get; set; } = uint.MaxValue;

        internal uint MaxTimeCycleWithScale => MaxTimeCycle / (uint)ScaleTimeCycle;

        internal bool IsEnabled { get; set; }

        protected override Guid GetUniqueAttribute() => UniqueId;
    }
}
