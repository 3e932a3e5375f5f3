/*
 * Keeps a copy of a container's strings and resolves the names of enumeration values by position.
 * A pointer's StringIndex (FirstStringIndex plus ValueIndex) picks a string. A name is looked up
 * only within the block of valuesCount strings that starts at firstStringIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Names of enumeration values from the list of a container's strings.
    /// </summary>
    public sealed class EnumValueProvider : IEnumValueProvider
    {
        private readonly List<string> _strings;

        public EnumValueProvider(IEnumerable<string> strings)
        {
            // ToList builds a new list once, so adding to or removing from the source sequence
            // later does not change lookups; a null sequence throws at once.
            _strings = strings?.ToList() ?? throw new ArgumentNullException(nameof(strings));
        }

        public string GetString(EnumValuePointer pointer)
        {
            var index = pointer.StringIndex;
            // Empty has StringIndex -1 + -1 = -2, so passing it throws here instead of reading the
            // list.
            if (index < 0 || index >= _strings.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(pointer));
            }

            return _strings[index];
        }

        public EnumValuePointer GetEnumValuePointer(string value, int firstStringIndex, int valuesCount)
        {
            // Stops after valuesCount names or at the end of the list, whichever comes first; e.g.
            // firstStringIndex 10 and valuesCount 3 compare strings 10 to 12, and a match at 11
            // gives ValueIndex 1.
            for (var valueIndex = 0; valueIndex < valuesCount && firstStringIndex + valueIndex < _strings.Count; valueIndex++)
            {
                if (string.Equals(_strings[firstStringIndex + valueIndex], value, StringComparison.Ordinal))
                {
                    return new EnumValuePointer(valueIndex, firstStringIndex);
                }
            }

            return EnumValuePointer.Empty;
        }

        public IEnumerable<string> GetStringRange(EnumValuePointer from, EnumValuePointer to)
        {
            // Both ends are included, and each pointer keeps from's FirstStringIndex; when to's
            // StringIndex is below from's, nothing is yielded. Range errors appear only while
            // enumerating.
            for (var index = from.StringIndex; index <= to.StringIndex; index++)
            {
                yield return GetString(new EnumValuePointer(index - from.FirstStringIndex, from.FirstStringIndex));
            }
        }
    }
}
