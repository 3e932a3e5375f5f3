using System;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.ExternalComponents
{
    /// <summary>
    /// Description of an external component of the component library.
    /// </summary>
    [Serializable]
    public class ExternalComponentMetaData : ComponentMetaDataBase
    {
        public override ComponentTypesEnum Type => ComponentTypesEnum.External;
    }
}
