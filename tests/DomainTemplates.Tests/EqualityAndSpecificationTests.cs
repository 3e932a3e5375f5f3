/*
 * Checks three domain building blocks through small private subclasses. Entities compare by the
 * one attribute returned from GetUniqueAttribute. Value objects compare by the ordered sequence
 * from GetEqualityAttributes. Specifications compose through the And, Or and Not wrappers, and the
 * tests assert through == and != and through IsSatisfied.
 */
using System.Collections.Generic;
using DomainTemplates;
using DomainTemplates.Specifications;
using Xunit;

namespace DomainTemplates.Tests
{
    public class EqualityAndSpecificationTests
    {
        private sealed class Device : Entity<int>
        {
            public int Id;
            public string Name;
            /// <summary>
            /// Only Id is returned, so two devices with different Name values still compare equal.
            /// </summary>
            protected override int GetUniqueAttribute() => Id;
        }

        private sealed class Range : ValueObject<Range>
        {
            public int Start;
            public int End;
            /// <summary>
            /// The order of the yields is part of equality, because swapping Start and End gives an
            /// unequal value.
            /// </summary>
            protected override IEnumerable<object> GetEqualityAttributes()
            {
                yield return Start;
                yield return End;
            }
        }

        private sealed class Above : ISpecification<int>
        {
            private readonly int _limit;
            public Above(int limit) { _limit = limit; }
            /// <summary>
            /// The comparison is strict, so Above(5) is false for 5 itself.
            /// </summary>
            public bool IsSatisfied(int entity) => entity > _limit;
        }

        [Fact]
        public void Entities_AreEqualByIdWhateverTheirState()
        {
            Assert.True(new Device { Id = 1, Name = "a" } == new Device { Id = 1, Name = "b" });
            Assert.True(new Device { Id = 1 } != new Device { Id = 2 });
        }

        [Fact]
        public void ValueObjects_AreEqualByTheirValuesInOrder()
        {
            Assert.True(new Range { Start = 1, End = 2 } == new Range { Start = 1, End = 2 });
            // Equal values must also give equal hash codes, so the objects behave as one key in
            // dictionaries and sets.
            Assert.Equal(new Range { Start = 1, End = 2 }.GetHashCode(), new Range { Start = 1, End = 2 }.GetHashCode());
            // The two ranges hold the same numbers in swapped positions, and they must differ, so
            // the attributes are compared position by position rather than as a set.
            Assert.True(new Range { Start = 1, End = 2 } != new Range { Start = 2, End = 1 });
        }

        [Fact]
        public void Specifications_CombineWithAndOrNot()
        {
            // between is x > 1 and not x > 5, which covers 2 through 5. outside is its complement:
            // x <= 1 or x > 5. So 3 satisfies only between, and 6 satisfies only outside.
            var between = new AndSpecification<int>(new Above(1), new NotSpecification<int>(new Above(5)));
            var outside = new OrSpecification<int>(new NotSpecification<int>(new Above(1)), new Above(5));

            Assert.True(between.IsSatisfied(3));
            Assert.False(between.IsSatisfied(6));
            Assert.True(outside.IsSatisfied(6));
            Assert.False(outside.IsSatisfied(3));
        }
    }
}
