using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.OnlineResources
{
    /// <summary>
    /// Singleton check that a device can take visualization styles: its family has a display (a visualization module).
    /// </summary>
    public sealed class VisualizationStyleSupportedSpecification : ISpecification<DeviceDescription>
    {
        public static ISpecification<DeviceDescription> Instance { get; } = new VisualizationStyleSupportedSpecification();

        private VisualizationStyleSupportedSpecification()
        {
        }

        public bool IsSatisfied(DeviceDescription deviceDescription) =>
            deviceDescription?.DeviceFamily?.HasVisualizationModule() == true;
    }
}
