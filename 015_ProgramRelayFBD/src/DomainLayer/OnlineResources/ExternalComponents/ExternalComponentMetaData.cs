using System;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.ExternalComponents
{
    /// <summary>
    /// Description of a component that a plug-in keeps, such as a visualization style; its kind is
    /// the one it was read as.
    /// </summary>
    [Serializable]
    public class ExternalComponentMetaData : ComponentMetaDataBase
    {
        private readonly ComponentTypesEnum _type;

        public ExternalComponentMetaData(ComponentMetaDataSnapshot snapshot, ComponentTypesEnum type)
            : base(snapshot)
        {
            _type = type;
        }

        public override ComponentTypesEnum Type => _type;
    }
}
