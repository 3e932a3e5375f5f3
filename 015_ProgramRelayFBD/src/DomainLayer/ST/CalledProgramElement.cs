/*
 * Base for callable program elements, whose entity identity is the UniqueId set at initialization.
 */
using DomainTemplates;
using System;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public abstract class CalledProgramElement : Entity<Guid>
    {
        public Guid UniqueId { get; init; }

        protected override Guid GetUniqueAttribute()
        {
            return UniqueId;
        }
    }
}
