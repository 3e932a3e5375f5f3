using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Names of the values of enumeration parameters, kept in the strings of a container.
    /// </summary>
    public interface IEnumValueProvider
    {
        string GetString(EnumValuePointer pointer);

        /// <summary>
        /// The value named by the string among the valuesCount names from the first line, or
        /// <see cref="EnumValuePointer.Empty"/>.
        /// </summary>
        EnumValuePointer GetEnumValuePointer(string value, int firstStringIndex, int valuesCount);

        /// <summary>
        /// Names of the values from the first pointer to the last, both included.
        /// </summary>
        IEnumerable<string> GetStringRange(EnumValuePointer from, EnumValuePointer to);
    }
}
