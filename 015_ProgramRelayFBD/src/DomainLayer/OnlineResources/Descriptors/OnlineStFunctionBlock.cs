using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors
{
    public class OnlineStFunctionBlock : ComponentManagerOnlineEntity
    {
        public override ComponentTypesEnum Type => ComponentTypesEnum.StFb;
    }
}
