using System;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.ST
{
    /// <summary>
    /// Description of a structured-text functionblock of the component library.
    /// </summary>
    [Serializable]
    public class FunctionBlockMetaData : ComponentMetaDataBase
    {
        public override ComponentTypesEnum Type => ComponentTypesEnum.StFb;
    }
}
