using System.Xml.Serialization;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Reads and writes device descriptions. The serializer is costly to build, so a caller that
    /// reads many descriptions builds one and hands it on.
    /// </summary>
    public static class DeviceDescriptionSerializer
    {
        public static XmlSerializer CreateInstance()
        {
            return new XmlSerializer(typeof(DeviceDescription));
        }
    }
}
