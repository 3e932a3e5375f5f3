using System;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.ST
{
    /// <summary>
    /// Description of a structured-text function of the component library.
    /// </summary>
    [Serializable]
    public class FunctionMetaData : ComponentMetaDataBase
    {
        public override ComponentTypesEnum Type => ComponentTypesEnum.StFunction;
    }
}
