using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors
{
    public class OnlineStFunction : ComponentManagerOnlineEntity
    {
        public override ComponentTypesEnum Type => ComponentTypesEnum.StFunction;
    }
}
