using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects
{
    /// <summary>
    /// Кортеж из метаданных и пути к компоненту.
    /// </summary>
    public class ComponentMetaDataSource
    {
        /// <summary>
        /// This holds the component metadata; Location pairs it with the path it came from.
        /// </summary>
        public ComponentMetaDataBase MetaData { get; }

        /// <summary>
        /// Путь к компоненту.
        /// </summary>
        public string Location { get; }

        public ComponentMetaDataSource(ComponentMetaDataBase metaData, string location)
        {
            MetaData = metaData;
            Location = location;
        }
    }
}
