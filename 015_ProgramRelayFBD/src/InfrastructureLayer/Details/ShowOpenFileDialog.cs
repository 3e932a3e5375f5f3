using System;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

internal class ShowOpenFileDialog : IShowOpenFileDialog
{
    public string Show(string title, string filter, int filterIndex, IWin32Window owner)
    {
        using (var dialog = new OpenFileDialog())
        {
            dialog.Filter = filter;
            dialog.FilterIndex = filterIndex;
            dialog.Title = title;
            // Cancelling throws OperationCanceledException instead of returning, so callers never
            // get an empty path. As with the save dialog, the owner is passed to ShowDialog.
            if (dialog.ShowDialog(owner) != DialogResult.OK)
            {
                throw new OperationCanceledException();
            }

            return dialog.FileName;
        }
    }
}
