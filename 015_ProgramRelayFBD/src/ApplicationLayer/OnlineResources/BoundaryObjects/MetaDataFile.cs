/*
 * Pairs a component's metadata with the name of its stored file; LoadDeviceComponents uses that
 * name to register a device template.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;

public class MetaDataFile
{
    public ComponentMetaDataBase MetaData { get; }

    public string ComponentFileName { get; }

    public MetaDataFile(ComponentMetaDataBase metaData, string componentFileName)
    {
        MetaData = metaData;
        ComponentFileName = componentFileName;
    }
}
