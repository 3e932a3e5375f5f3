using System.Collections.Generic;
using DomainTemplates;

namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// Value of an enumeration parameter together with the line of the container's strings where
    /// the parameter's names begin; the name of the value is at the sum of the two.
    /// </summary>
    public sealed class EnumValuePointer : ValueObject<EnumValuePointer>
    {
        public static readonly EnumValuePointer Empty = new EnumValuePointer(-1, -1);

        public EnumValuePointer(int valueIndex, int firstStringIndex)
        {
            ValueIndex = valueIndex;
            FirstStringIndex = firstStringIndex;
        }

        public int ValueIndex { get; }

        public int FirstStringIndex { get; }

        public int StringIndex => FirstStringIndex + ValueIndex;

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return ValueIndex;
            yield return FirstStringIndex;
        }
    }
}
