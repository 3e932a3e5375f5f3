using Nevron.Diagram.WinForm;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// The component library browser of the main window, as the editors that fill it see it.
    /// </summary>
    public interface ILibraryController
    {
        NLibraryBrowser LibraryBrowser { get; }

        /// <summary>
        /// Builds the library again for the main view of the panel.
        /// </summary>
        void ReinitializeLibrary(IViewPanel panel);
    }
}
