/*
 * Base for value objects compared by content. Two instances are equal when their equality
 * attributes match element by element in the same order, and the hash code is built from the same
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DomainTemplates
{
    [Serializable]
    public abstract class ValueObject<T> where T : ValueObject<T>
    {
        protected abstract IEnumerable<object> GetEqualityAttributes();

        public override bool Equals(object obj)
        {
            // The as cast yields null for any object that is not a T, so such objects compare
            // unequal.
            return Equals(obj as T);
        }

        protected bool Equals(T other)
        {
            if (other == null)
            {
                return false;
            }

            // Each pair of elements is compared with its default equality, so both the order and
            // the number of attributes matter.
            return GetEqualityAttributes().SequenceEqual(other.GetEqualityAttributes());
        }

        public override int GetHashCode()
        {
            int hashCode = 17;
            foreach (var obj in GetEqualityAttributes())
            {
                // Example: attributes 2 and null give 17 * 31 + 2 = 529, then 529 * 31 + 0 =
                // 16399.
                hashCode = (hashCode * 31) + (obj?.GetHashCode() ?? 0);
            }
            return hashCode;
        }

        public static bool operator ==(ValueObject<T> a, ValueObject<T> b)
        {
            // object.Equals handles same-reference and null cases, then calls the overridden
            // Equals(object).
            return Equals(a, b);
        }

        public static bool operator !=(ValueObject<T> a, ValueObject<T> b)
        {
            return !(a == b);
        }
    }
}
