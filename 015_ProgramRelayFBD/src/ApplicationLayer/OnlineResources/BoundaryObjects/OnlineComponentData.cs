/*
 * Pairs a component's metadata with a description file name; both are stored as given, and null is
 * accepted.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects
{
    public class OnlineComponentData
    {
        public ComponentMetaDataBase MetaData { get; }

        public string DescriptionFileName { get; }

        public OnlineComponentData(
            ComponentMetaDataBase metaData,
            string descriptionFileName)
        {
            MetaData = metaData;

            DescriptionFileName = descriptionFileName;
        }
    }
}
