/*
 * Value object describing one declared input: its name, data type and optional array range. The
 * scalar constructor, AsArray and the snapshot constructor all go through one private constructor
 * that enforces the type and range rules. CreateSnapshot turns an input back into a plain
 * InputSnapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public class Input : ValueObject<Input>
    {
        private Input(string name, VariableType dataType, IReadOnlyList<ArrayRange> ranges)
        {
            // Only Boolean, Float, Real, UInt and function-block types are allowed.
            if (dataType != VariableType.Boolean && dataType != VariableType.Float &&
                dataType != VariableType.Real && dataType != VariableType.UInt &&
                dataType != VariableType.FunctionalBlock)
                throw new ArgumentException(nameof(dataType));

            // A scalar input has no range and an array input has exactly one; ranges must not be
            // null because Count is read.
            if (ranges.Count > 1)
                throw new ArgumentOutOfRangeException(nameof(ranges));

            Name = name;
            DataType = dataType;
            ArrayRanges = ranges;
        }

        public Input(string name, VariableType dataType)
            : this(name, dataType, Array.Empty<ArrayRange>())
        {
        }

        public Input(InputSnapshot snapshot)
            : this(snapshot.Name, snapshot.DataType, snapshot.ArrayRanges)
        {
        }

        public string Name { get; }

        public VariableType DataType { get; }

        public static Input AsArray(IEnumerable<ArrayRange> ranges, string name, VariableType dataType)
        {
            var array = ranges.ToArray();

            // An empty range list is rejected, so an array input always ends up with exactly one
            // range.
            if (array.Length == 0)
                throw new ArgumentOutOfRangeException(nameof(ranges));

            return new Input(name, dataType, array);
        }

        public IReadOnlyList<ArrayRange> ArrayRanges { get; }

        internal InputSnapshot CreateSnapshot() => new InputSnapshot(Name, DataType, ArrayRanges);

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            // Ranges are yielded before name and type, so inputs that differ only in range are
            // unequal.
            foreach (var value in ArrayRanges)
            {
                yield return value;
            }

            yield return Name;
            yield return DataType;
        }
    }
}
