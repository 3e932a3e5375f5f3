using System;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    /// <summary>
    /// A style of the screens can't be imported while no visualization module is loaded for the
    /// project.
    /// </summary>
    public sealed class VisualizationModuleNotLoadedException : InvalidOperationException
    {
        public VisualizationModuleNotLoadedException()
        {
        }
    }
}
