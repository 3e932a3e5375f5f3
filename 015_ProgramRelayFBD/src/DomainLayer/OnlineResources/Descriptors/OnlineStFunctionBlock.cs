using System;
using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors
{
    /// <summary>
    /// Structured-text function block of the online component base.
    /// </summary>
    public class OnlineStFunctionBlock : ComponentManagerOnlineEntity
    {
        public override ComponentTypesEnum Type => ComponentTypesEnum.StFb;

        /// <summary>
        /// Label of the saved version of the source; the library keeps one entry per label.
        /// </summary>
        public Guid ModificationLabel { get; set; }
    }
}
