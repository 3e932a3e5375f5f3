/*
 * Checks the structured-text type model. The cases are name lookup of built-in types, byte sizes
 * of scalars and arrays, the one-way equivalence between a type and its base types, array
 * equality, and name-based hashing.
 */
using StParser.Types;
using Xunit;

namespace StParser.Tests
{
    public class StTypeTests
    {
        [Theory]
        [InlineData("UDINT", "udint")]
        [InlineData("Real", "real")]
        [InlineData("DT", "date_and_time")]
        [InlineData("TON", "undefined")]
        public void TryGetDefaultTypes_FindsStandardTypesByNameInAnyCase(string name, string expected)
        {
            // The lookup ignores case, maps the alias DT to date_and_time, and gives a type named
            // undefined for a name it does not know, such as TON.
            Assert.Equal(expected, StType.TryGetDefaultTypes(name).Name);
        }

        [Fact]
        public void SizeOf_MultipliesTheElementSizeByEveryDimension()
        {
            var matrix = new ArrayType(StType.Real, new[] { new ArrayRange(0, 9), new ArrayRange(1, 2) });

            // A 10 by 2 array of Real holds 20 elements of 4 bytes each, giving 80; a type with no
            // known size reports -1.
            Assert.Equal(80, StType.SizeOf(matrix));
            Assert.Equal(4, StType.SizeOf(StType.Bool));
            Assert.Equal(-1, StType.SizeOf(StType.Create("TON")));
        }

        [Fact]
        public void AreEquivalent_AcceptsTheSameTypeOrABaseTypeOnly()
        {
            // Equivalence runs one way only, from a type to one of its base types.
            Assert.True(StType.Int.AreEquivalent(StType.AnyNumber));
            Assert.False(StType.AnyNumber.AreEquivalent(StType.Int));
            Assert.True(StType.DateTime2000.AreEquivalent(StType.DateTimeSince2000));
            Assert.False(StType.Real.AreEquivalent(StType.Int));
            // A type created by name matches the built-in type of that name.
            Assert.True(StType.Create("REAL").AreEquivalent(StType.Real));
        }

        [Fact]
        public void ArrayTypes_AreEqualOnlyWithTheSameRangesAndElementType()
        {
            var a = new ArrayType(StType.Int, new[] { new ArrayRange(0, 9) });

            Assert.True(a.AreEquivalent(new ArrayType(StType.Int, new[] { new ArrayRange(0, 9) })));
            Assert.False(a.AreEquivalent(new ArrayType(StType.Int, new[] { new ArrayRange(1, 10) })));
            Assert.False(a.AreEquivalent(new ArrayType(StType.Real, new[] { new ArrayRange(0, 9) })));
        }

        [Fact]
        public void TypesEqualByName_AreFoundInAHashSet()
        {
            // Equality and hashing use the name only, so a name-only instance finds the entry
            // declared with a Real base.
            var set = new System.Collections.Generic.HashSet<StType> { new StType("speed", StType.Real) };

            Assert.Contains(new StType("speed"), set);
        }
    }
}
