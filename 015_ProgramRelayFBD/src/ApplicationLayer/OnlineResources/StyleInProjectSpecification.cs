using System;
using System.Linq;
using System.Text;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

/// <summary>
/// A visualization style is in the project when the device of the project has screens, their
/// module is loaded and the screens it serializes name the style by its unique id.
/// </summary>
public sealed class StyleInProjectSpecification : ISpecification<Guid>
{
    private readonly IModuleVisualization _moduleVisualization;
    private readonly DeviceDescription _deviceDescription;

    public StyleInProjectSpecification(IModuleVisualization moduleVisualization, DeviceDescription deviceDescription)
    {
        _moduleVisualization = moduleVisualization;
        _deviceDescription = deviceDescription;
    }

    public bool IsSatisfied(Guid styleUniqueId)
    {
        if (_moduleVisualization == null || _deviceDescription?.DeviceFamily?.HasVisualizationModule() != true)
            return false;

        var screens = Encoding.UTF8.GetString(_moduleVisualization.SerializeToJson().ToArray());
        return screens.IndexOf(styleUniqueId.ToString(), StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
