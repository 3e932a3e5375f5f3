/*
 * Carries the display data for one macro's metadata: text fields, an image, lists of input and
 * output pins and a version flag. All properties are init-only, so each view model is fixed once
 * it is built.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public class MacroMetaDataViewModel
{
    public string HeaderText { get; init; }
    public Image Image { get; init; }
    public string CreationData { get; init; }
    public string ModificationData { get; init; }
    public string Author { get; init; }
    public string Group { get; init; }
    public string Access { get; init; }
    public string VersionInfo { get; init; }
    public IReadOnlyCollection<ComponentPinViewModel> Inputs { get; init; }
    public IReadOnlyCollection<ComponentPinViewModel> Outputs { get; init; }
    public bool IsComponentOfRequiredVersion { get; init; }
}
