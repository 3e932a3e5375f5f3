/*
 * Lets the user pick a key file for a property and stores its name without the extension. When the
 * key folder is missing or empty, it offers to create a key file through the main form's
 * presenter: Yes returns that result, and No returns the old value. Otherwise an open-file dialog,
 * filtered to .olkey files, opens in the key folder with the current value as the file name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.PresentationLayer;
using static Jalmenex.ExternalInterfaces.JalmenexSystemImages;

namespace ProgramRelayFBD;

public sealed class KeyValueEditor : DialogEditor
{
    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
        if (provider == null)
            throw new ArgumentNullException(nameof(provider));

        // First throws if no Form1 is open, and this runs before the editor service is checked.
        var mainForm = Application.OpenForms.OfType<Form1>().First();
        var presenter = mainForm.Presenter;

        var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        if (service != null)
        {
            var keyFilesPath = Brand.Current.ProjectKeysPath;
            // Any file counts, not only .olkey files, so a folder holding other files still goes
            // to the dialog.
            if (!Directory.Exists(keyFilesPath) || !Directory.EnumerateFiles(keyFilesPath).Any())
            {
                if (MessageBoxEx.Show(Properties.Resources.KeyFileNotCreated, Brand.Current.AppTitle, MessageBoxButtons.YesNo, JalmenexSystemImages.Information, mainForm) == DialogResult.Yes)
                    return presenter.CreateKeyFile(mainForm);
                
                return value;
            }

            using var dialog = new OpenFileDialog
            {
                Title = Properties.Resources.ShouldSelectKeyFile,
                FileName = (value ?? string.Empty).ToString(),
                InitialDirectory = keyFilesPath,
                Filter = $"{Properties.Resources.KeyFiles} (*.olkey)|*.olkey|{Properties.Resources.String15} (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };            
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // For example, a chosen file named plant.olkey stores plant.
                value = Path.GetFileNameWithoutExtension(dialog.FileName);
            }
        }

        return base.EditValue(context, provider, value);
    }
}
