using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;

namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineResources;

/// <summary>
/// Reads the XML list of the components that the online base offers (its config.xml).
/// </summary>
internal sealed class OnlineComponentDeserializer : IOnlineComponentDeserializer
{
    public List<T> Deserialize<T>(string fileName)
    {
        using var stream = File.OpenRead(fileName);
        return new XmlSerializer(typeof(List<T>)).Deserialize(stream) as List<T>;
    }
}
