/*
 * Describes one variable of an ST function block: its type, storage, optional default value and at
 * most one array range. The constructors check the type and range count, AsArray builds array
 * variables, and the snapshot pair converts to and from FunctionalBlockVariableSnapshot.
 * CreateVariableTemplate turns the description into a scalar or array template. Equality compares
 * the ranges, then the default values element by element, then the base attributes.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class FunctionalBlockVariable : Variable
    {
        public object DefaultValue { get; }

        public bool IsArray => ArrayRanges.Count > 0;

        public IReadOnlyList<ArrayRange> ArrayRanges { get; }

        private FunctionalBlockVariable(
            string name,
            VariableType type,
            StorageType storageType,
            object defaultValue, IReadOnlyList<ArrayRange> ranges)
            : base(name, storageType, type)
        {
            // Only values of the ST types can back a block variable (an instance of a block is a
            // VariableAsFbInstance); anything else throws.
            if (type != VariableType.Boolean
                && type != VariableType.Real
                && type != VariableType.UInt)
            {
                throw new ArgumentException(nameof(type));
            }

            // A variable is either a scalar with no ranges or an array with exactly one range.
            if (ranges.Count > 1)
                throw new ArgumentOutOfRangeException(nameof(ranges));

            DefaultValue = defaultValue;
            ArrayRanges = ranges;
        }

        internal FunctionalBlockVariable(
            string name,
            VariableType type,
            StorageType storageType,
            object defaultValue = null)
            : this(name, type, storageType, defaultValue, Array.Empty<ArrayRange>())
        {
        }

        internal static FunctionalBlockVariable AsArray(
            IEnumerable<ArrayRange> ranges,
            string name,
            VariableType type,
            StorageType storageType,
            object defaultValue = null)
        {
            var rangesCache = ranges.ToArray();

            // An array needs at least one range, and its default, if given, must itself be an
            // array. The check of that array's length against the ranges waits until
            // CreateVariableTemplate.
            if (rangesCache.Length == 0)
                throw new ArgumentOutOfRangeException(nameof(ranges));

            if (defaultValue != null && !defaultValue.GetType().IsArray)
                throw new ArgumentException(nameof(defaultValue));

            return new FunctionalBlockVariable(name, type, storageType, defaultValue, rangesCache);
        }

        /// <summary>
        /// Takes the snapshot's values without the type and range checks of the other constructors.
        /// </summary>
        public FunctionalBlockVariable(FunctionalBlockVariableSnapshot snapshot)
            : base(snapshot.Variable)
        {
            DefaultValue = snapshot.DefaultValue;
            ArrayRanges = snapshot.ArrayRanges;
            ArrayRanges = snapshot.ArrayRanges;
        }

        internal FunctionalBlockVariableSnapshot CreateSnapshot()
        {
            return new FunctionalBlockVariableSnapshot(
                CreateVariableSnapshot(),
                DefaultValue,
                ArrayRanges);
        }

        internal VariableTemplate CreateVariableTemplate()
        {
            return ArrayRanges.Count switch
            {
                0 => new VariableTemplate(Name, Type, StorageType, DefaultValue),
                > 0 => CreateVariableArrayTemplate(),
                _ => throw new NotSupportedException(),
            };

            VariableArrayTemplate CreateVariableArrayTemplate()
            {
                // The total length sums the ranges. For example, one range of length 4 gives 4
                // elements named Name0 to Name3.
                int arrayLengthTotal = ArrayRanges.Sum(item => item.GetLength());

                // With no default, every element and the array itself get null defaults.
                if (DefaultValue == null)
                {
                    return new VariableArrayTemplate(
                        Enumerable.Range(0, arrayLengthTotal).Select((_, i) =>
                            new VariableTemplate(Name + i, Type, StorageType, defaultValue: null)),
                        Name, Type, StorageType, defaultValue: null);
                }

                Array defaultValueArray = (Array)DefaultValue;

                // A default array whose length differs from the total, such as 3 values for 4
                // elements, throws. Otherwise element i takes value i.
                if (defaultValueArray.Length != arrayLengthTotal)
                    throw new InvalidOperationException();

                return new VariableArrayTemplate(
                    Enumerable.Range(0, arrayLengthTotal).Select((_, i) =>
                        new VariableTemplate(Name + i, Type, StorageType, defaultValueArray.GetValue(i))),
                    Name,
                    Type,
                    StorageType,
                    new VariableValueAsArray(defaultValueArray.Cast<object>()));
            }
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            foreach (var item in ArrayRanges)
                yield return item;

            // Arrays are flattened into their elements, so two variables whose separate default
            // arrays hold equal values compare equal.
            if (DefaultValue is Array array)
            {
                foreach (var item in array)
                    yield return item;
            }
            else
                yield return DefaultValue;

            foreach (var item in base.GetEqualityAttributes())
                yield return item;
        }
    }
}
