/*
 * Shows a Windows Forms open dialog that allows several files to be picked.
 */
using System;
using System.Windows.Forms;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Details
{
    public sealed class ShowOpenFileDialog : IShowOpenFileDialog
    {
        private readonly IWin32Window? _owner;

        public ShowOpenFileDialog(IWin32Window? owner = null)
        {
            _owner = owner;
        }

        /// <summary>
        /// The dialog is owned by the given window when one was supplied. Any result other than OK,
        /// such as Cancel, becomes OperationCanceledException instead of an empty array.
        /// </summary>
        public string[] Show(string initialDirectoryPath, string filter, string dialogBoxTitle)
        {
            // FilterIndex 1 selects the first filter pair. RestoreDirectory restores the current
            // directory once the dialog closes.
            OpenFileDialog saveDialog = new()
            {
                InitialDirectory = initialDirectoryPath,
                Multiselect = true,
                Filter = filter,
                FilterIndex = 1,
                RestoreDirectory = true,
                Title = dialogBoxTitle
            };

            DialogResult dialogResult = _owner != null ? saveDialog.ShowDialog(_owner) : saveDialog.ShowDialog(); 
            if (dialogResult != DialogResult.OK)
            {
                throw new OperationCanceledException();
            }
            
            return saveDialog.FileNames;
        }
    }
}
