/*
 * Builds the PROPERTY description item for one parameter. It is always readable, operative and
 * non-complex, is writable only when it is an input, and records its type name and size as text.
 */
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Factories
{
    /// <summary>
    /// Фабрика создания 'PropertyNode'
    /// </summary>
    internal sealed class PropertyNodeFactory
    {
        public static DescriptionItem Create(string propertyName, bool isInput, string typeName, int typeSize)
        {
            var node = new DescriptionItem("PROPERTY", null, null)
            {
                OpeningAttributes = propertyName
            }.SetPropertyValue("READ", "YES");

            // For example, an output with size 2 gets WRITE=NO and SIZE=2.
            return node.SetPropertyValue("WRITE", isInput ? "YES" : "NO")
                .SetPropertyValue("OPERATIVE", "YES")
                .SetPropertyValue("KOMPLEX_TYPES", "NO")
                .SetPropertyValue("TYPE", typeName)
                .SetPropertyValue("SIZE", typeSize.ToString());
        }
    }
}
