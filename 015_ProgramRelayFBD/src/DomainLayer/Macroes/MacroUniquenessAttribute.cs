/*
 * Uniqueness attribute for a macro component that holds two Guids, set once in the constructor.
 * Its equality attributes are the fixed Macro component type, then UniqueId, then ModificationId,
 * so instances that differ in either Guid yield different sequences.
 */
using System;
using System.Collections.Generic;

using Jalmenex.ExternalInterfaces;
using Jalmenex.General;

namespace ProgramRelayFBD.DomainLayer.Macroes
{
    public sealed class MacroUniquenessAttribute: ComponentUniquenessAttribute
    {
        public Guid UniqueId { get; }

        public Guid ModificationId { get; }

        public MacroUniquenessAttribute(Guid uniqueId, Guid modificationId)
        {
            UniqueId = uniqueId;
            ModificationId = modificationId;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return ComponentType;
            yield return UniqueId;
            yield return ModificationId;
        }

        protected override ComponentTypesEnum ComponentType => ComponentTypesEnum.Macro;
    }
}
