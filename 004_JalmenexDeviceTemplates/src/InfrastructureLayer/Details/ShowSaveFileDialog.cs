/*
 * Shows a Windows Forms save dialog with no owner window and returns the chosen path.
 */
using System;
using System.Windows.Forms;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Details
{
    public sealed class ShowSaveFileDialog : IShowSaveFileDialog
    {
        public string Show(string filter, string dialogBoxTitle)
        {
            // OverwritePrompt makes the dialog ask before an existing file is chosen.
            SaveFileDialog saveDialog = new()
            {
                Filter = filter,
                Title = dialogBoxTitle,
                OverwritePrompt = true
            };
            
            var dialogResult = saveDialog.ShowDialog();         
            // Cancel turns into OperationCanceledException rather than an empty path.
            if (dialogResult != DialogResult.OK)
            {
                throw new OperationCanceledException();
            }
            
            return saveDialog.FileName;
        }
    }
}
