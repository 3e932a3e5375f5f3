namespace Jalmenex.DeviceContainersVer2.Entities
{
    /// <summary>
    /// How the device lays out the value of a parameter: by its width in bits and its count of
    /// parts, D24b8 for a device address and D32b4, four bytes, for an IP address.
    /// </summary>
    public enum MappingMode
    {
        D24b8 = 24,
        D32b4 = 32
    }
}
