/*
 * Defines value equality for component identities. Each subclass supplies an ordered list of
 * values, and Equals, GetHashCode and both operators are computed from that list.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.General;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// What tells one library component from another; two attributes are equal when their kind
    /// and equality attributes are.
    /// </summary>
    public abstract class ComponentUniquenessAttribute
    {
        protected abstract ComponentTypesEnum ComponentType { get; }

        protected abstract IEnumerable<object> GetEqualityAttributes();

        public override bool Equals(object obj)
        {
            // The runtime types must match exactly, so two different subclasses are never equal
            // even when their values are.
            if (obj is not ComponentUniquenessAttribute other || other.GetType() != GetType())
                return false;

            // SequenceEqual compares item by item in order, so the order in which a subclass
            // yields its values matters.
            return GetEqualityAttributes().SequenceEqual(other.GetEqualityAttributes());
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // For values (a, b) the hash is (17*31 + hash(a))*31 + hash(b). A null counts as
                // 0, and unchecked lets large results wrap around instead of throwing.
                return GetEqualityAttributes().Aggregate(17, (hash, item) => hash * 31 + (item?.GetHashCode() ?? 0));
            }
        }

        public static bool operator ==(ComponentUniquenessAttribute left, ComponentUniquenessAttribute right)
        {
            // Two nulls are equal through ReferenceEquals. A null on the left with a non-null on
            // the right gives false without calling Equals.
            return ReferenceEquals(left, right) || (left is not null && left.Equals(right));
        }

        public static bool operator !=(ComponentUniquenessAttribute left, ComponentUniquenessAttribute right)
        {
            return !(left == right);
        }
    }
}
