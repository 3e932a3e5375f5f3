/*
 * Shows an open-file dialog with a title, a filter and a filter index, and returns a string.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public interface IShowOpenFileDialog
{
    string Show(string title, string filter, int filterIndex, IWin32Window owner);
}
