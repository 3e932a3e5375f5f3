/*
 * Pin metadata cannot change once built. The public constructor gives a scalar pin with an empty
 * range list, and AsArray gives an array pin that must have at least one range. Both paths end in
 * the private constructor, which sets all four properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VariableType = Jalmenex.ProgrammableRelay.VariableType;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.ST
{
    /// <summary>
    /// Input or output of a library component as the component manager shows it; an array pin
    /// carries its index ranges.
    /// </summary>
    [Serializable]
    public sealed class ComponentPinMetaData
    {
        public string Name { get; }

        public string Description { get; }

        public VariableType Type { get; }

        /// <summary>
        /// This is empty for a pin from the public constructor and never empty for one from
        /// AsArray.
        /// </summary>
        public IReadOnlyList<ArrayRange> ArrayRanges { get; }

        public ComponentPinMetaData(string name, string description, VariableType type)
            : this(name, description, type, Array.Empty<ArrayRange>())
        {
        }

        private ComponentPinMetaData(string name, string description, VariableType type, IReadOnlyList<ArrayRange> arrayRanges)
        {
            Name = name;
            Description = description;
            Type = type;
            ArrayRanges = arrayRanges;
        }

        public static ComponentPinMetaData AsArray(IEnumerable<ArrayRange> ranges, string name, string description, VariableType type)
        {
            // The ranges are copied into an array once, so the emptiness check and the stored list
            // see the same items even when a lazy sequence is passed.
            var rangeArray = ranges.ToArray();
            if (rangeArray.Length == 0)
                throw new ArgumentOutOfRangeException(nameof(ranges));
            return new ComponentPinMetaData(name, description, type, rangeArray);
        }
    }
}
