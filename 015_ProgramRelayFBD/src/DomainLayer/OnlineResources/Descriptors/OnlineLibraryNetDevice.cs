using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors
{
    /// <summary>
    /// Network device template of the online component base.
    /// </summary>
    public class OnlineLibraryNetDevice : ComponentManagerOnlineEntity
    {
        public override ComponentTypesEnum Type => ComponentTypesEnum.NetDevice;
    }
}
