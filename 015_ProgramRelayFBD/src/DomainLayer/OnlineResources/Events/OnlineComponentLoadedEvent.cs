using DomainTemplates;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.Events
{
    /// <summary>
    /// Raised when a component of the online base has been copied into the local library.
    /// </summary>
    public sealed class OnlineComponentLoadedEvent : DomainEvent
    {
        public ComponentMetaDataBase ComponentMetaData { get; }

        /// <summary>
        /// File of the component in the local library.
        /// </summary>
        public string ComponentFileName { get; }

        /// <summary>
        /// Lowest program version that can load the component; may be empty.
        /// </summary>
        public string MinRequiredVersion { get; }

        public OnlineComponentLoadedEvent(ComponentMetaDataBase componentMetaData, string componentFileName,
            string minRequiredVersion)
        {
            ComponentMetaData = componentMetaData;
            ComponentFileName = componentFileName;
            MinRequiredVersion = minRequiredVersion;
        }
    }
}
