/*
 * Inclusive range between two bounds, with value equality on both bounds.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer
{
    public sealed class ValueRange<T> : ValueObject<ValueRange<T>>
    {
        public T MinValue { get; }
        public T MaxValue { get; }

        public ValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return MinValue;
            yield return MaxValue;
        }

        public bool Contains(T value)
        {
            // T must implement IComparable<T>; otherwise, or when the value is null, Contains
            // throws InvalidOperationException.
            var comparable = value as IComparable<T>;

            if (comparable == null)
                throw new InvalidOperationException();

            // Both ends are included: the range 1..5 contains 1 and 5 but not 6. The bounds are
            // not put in order, so a reversed range such as 5..1 contains nothing.
            return comparable.CompareTo(MinValue) >= 0
                && comparable.CompareTo(MaxValue) <= 0;
        }
    }
}
