/*
 * Describes one block output as a name, a variable type and a list of array ranges, where an empty
 * list marks a scalar output and a non-empty one an array output. The scalar constructor and
 * AsArray both pass through the private constructor, which checks the type before storing
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ElementBuilders
{
    public class OutputDescription
    {
        public string Name { get; }

        public VariableType Type { get; }

        public IReadOnlyList<ArrayRange> ArrayRanges { get; }

        private OutputDescription(
            string name,
            VariableType type,
            IEnumerable<ArrayRange> arrayRanges)
        {
            EnforceVariableTypeInvariants(type);

            Name = name;
            Type = type;
            ArrayRanges = arrayRanges.ToList();
        }

        public OutputDescription(
            string name, VariableType type)
            : this(name, type, Array.Empty<ArrayRange>())
        {
        }

        public static OutputDescription AsArray(
            string name,
            VariableType type,
            IEnumerable<ArrayRange> arrayRanges)
        {
            // The ranges are read into an array once, so the emptiness check and the stored list
            // come from the same enumeration. Zero ranges throw here; a single range such as 0..7
            // gives an array output.
            var ranges = arrayRanges.ToArray();
            if (ranges.Length == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(arrayRanges));
            }

            return new OutputDescription(name, type, ranges);
        }

        private static void EnforceVariableTypeInvariants(VariableType type)
        {
            const VariableType NetUint = (VariableType) 7;

            // The accepted types are Bool, DInt, UInt, Real, Unknown, and the local
            // NetUint constant. Any other type throws.
            if (type is VariableType.Bool or VariableType.DInt or VariableType.UInt or VariableType.Real ||
                type == VariableType.Unknown || type == NetUint)
            {
                return;
            }

            throw new ArgumentException(nameof(type));
        }
    }
}
