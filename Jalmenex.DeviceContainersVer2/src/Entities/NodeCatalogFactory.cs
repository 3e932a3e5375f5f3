namespace Jalmenex.DeviceContainersVer2.Entities
{
    /// <summary>
    /// Makes a NODE_KAT section, a catalog of nodes with its own property and descriptor.
    /// </summary>
    public static class NodeCatalogFactory
    {
        public static DescriptionItem Create(string propertyName, string descriptorName)
        {
            return new DescriptionItem("NODE_KAT")
                .SetPropertyValue("PROPERTY", propertyName)
                .SetPropertyValue("DESCRIPTOR", descriptorName);
        }
    }
}
