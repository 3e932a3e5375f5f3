using System;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;

namespace ProgramRelayFBD.DomainLayer.Macroes
{
    /// <summary>
    /// Description of a macro of the component library.
    /// </summary>
    [Serializable]
    public class MacroMetaData : ComponentMetaDataBase
    {
        public override ComponentTypesEnum Type => ComponentTypesEnum.Macro;
    }
}
