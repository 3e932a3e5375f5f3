/*
 * Shows an open-file dialog through an injected service, parented to the owner window given at
 * construction, and returns the service's result unchanged.
 */
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

internal class OpenFileDialogPresenter : IOpenFileDialogPresenter
{
    private readonly IShowOpenFileDialog _showOpenFileDialog;
    private readonly IWin32Window _owner;

    public OpenFileDialogPresenter(IShowOpenFileDialog showOpenFileDialog, IWin32Window owner)
    {
        _showOpenFileDialog = showOpenFileDialog;
        _owner = owner;
    }

    public string ShowOpenFileDialog(string title, string filter, int filterIndex)
    {
        return _showOpenFileDialog.Show(title, filter, filterIndex, _owner);
    }
}
