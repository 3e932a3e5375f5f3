/*
 * Shows a folder browser owned by the given window and returns the chosen path.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;
using System;
using System.IO;
using FSys = System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

internal sealed class SelectDirectoryDialogService : ISelectDirectoryDialogService
{
    private readonly FSys.IWin32Window _owner;

    public SelectDirectoryDialogService(FSys.IWin32Window owner)
    {
        _owner = owner ?? throw new ArgumentNullException(nameof(owner));
    }

    public string? SelectDirectory(string selectedPath)
    {
        using var folderDialog = new FSys.FolderBrowserDialog();
        // A path that does not exist is replaced by an empty string, so the dialog opens at its
        // default location.
        folderDialog.SelectedPath = (Directory.Exists(selectedPath)) ? selectedPath : string.Empty;

        // Returns null on anything but OK.
        return folderDialog.ShowDialog(_owner) == FSys.DialogResult.OK ? folderDialog.SelectedPath : null;
    }
}
