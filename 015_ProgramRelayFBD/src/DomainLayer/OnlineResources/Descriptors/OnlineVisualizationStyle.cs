using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors
{
    /// <summary>
    /// Visualization style of the online component base.
    /// </summary>
    public class OnlineVisualizationStyle : ComponentManagerOnlineEntity
    {
        public override ComponentTypesEnum Type => ComponentTypesEnum.VisualizationStyle;
    }
}
