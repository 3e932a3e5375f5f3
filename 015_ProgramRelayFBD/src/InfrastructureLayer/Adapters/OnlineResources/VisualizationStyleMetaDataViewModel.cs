/*
 * Display data for a visualization style's metadata, shaped like the ST component view model but
 * with a Description and no password flag or pin lists; every property is init-only.
 */
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class VisualizationStyleMetaDataViewModel
    {
        #region Properties
        public string HeaderText { get; init; }
        public string Description { get; init; }
        public Image Image { get; init; }
        public string CreationData { get; init; }
        public string ModificationData { get; init; }
        public string Author { get; init; }
        public string Group { get; init; }
        public string VersionInfo { get; init; }

        public bool IsComponentOfRequiredVersion { get; init; }
        #endregion
    }
}
