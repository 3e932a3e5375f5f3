/*
 * Asks for a save path with the given title, filter and starting filter index, shown modally over
 * the owner.
 */
using System;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class ShowSaveFileDialog : IShowSaveFileDialog
{
    public string Show(string title, string filter, int filterIndex, IWin32Window owner)
    {
        using (var dialog = new SaveFileDialog())
        {
            dialog.Filter = filter;
            dialog.Title = title;
            dialog.FilterIndex = filterIndex;
            // Any result other than OK throws OperationCanceledException, so a returned path
            // always comes from a confirmed dialog.
            if (dialog.ShowDialog(owner) != DialogResult.OK)
            {
                throw new OperationCanceledException();
            }

            return dialog.FileName;
        }
    }
}
