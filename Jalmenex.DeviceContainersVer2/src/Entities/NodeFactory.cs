using System.Globalization;

namespace Jalmenex.DeviceContainersVer2.Entities
{
    /// <summary>
    /// Makes a NODE section: a value at an address of the container, with its property and
    /// descriptor.
    /// </summary>
    public static class NodeFactory
    {
        /// <summary>
        /// The address is written as four lowercase hex digits, e.g. 300 gives VALUE&lt;0x012c&gt;.
        /// </summary>
        public static DescriptionItem Create(string nodeValue, ushort address, string propertyName, string descriptorName)
        {
            return new DescriptionItem("NODE")
                .SetPropertyValue("PROPERTY", propertyName)
                .SetPropertyValue(string.Format(CultureInfo.InvariantCulture, "VALUE<0x{0:x4}>", address), nodeValue)
                .SetPropertyValue("DESCRIPTOR", descriptorName);
        }
    }
}
