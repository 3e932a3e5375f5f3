/*
 * Holds the four fields of DescriptionNodeValue, set once in the constructor. Unlike
 * DescriptionNodeValue, it accepts a null property name, and converting such a snapshot back
 * throws.
 */
namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// Stored form of <see cref="DescriptionNodeValue"/>.
    /// </summary>
    public sealed class DescriptionNodeValueSnapshot
    {
        public DescriptionNodeValueSnapshot(string value, string propertyName, int parameterId, string name)
        {
            Value = value;
            PropertyName = propertyName;
            ParameterId = parameterId;
            Name = name;
        }

        public string Value { get; }

        public string PropertyName { get; }

        public int ParameterId { get; }

        public string Name { get; }
    }
}
