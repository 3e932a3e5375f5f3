/*
 * Asks the user for a save location through a save-file dialog and writes the text there.
 */
using ProgramRelayFBD.ApplicationLayer;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

/// <inheritdoc cref="ISaveToFileService"/>
internal sealed class SaveFileOnDiskService : ISaveToFileService
{
    /// <summary>
    /// <inheritdoc cref="ISaveToFileService.SaveTextToFileAs"/>
    /// </summary>
    public void SaveTextToFileAs(string text, string fileName, string fileExtension, Encoding? encoding = default)
    {
        using var saveFileDialog = new SaveFileDialog
        {
            FileName = fileName,
            DefaultExt = "." + fileExtension,
            AddExtension = false,
            Filter = " (." + fileExtension + ")|*." + fileExtension
        };

        // The default is UTF-8 with a byte-order mark.
        encoding = encoding ?? new UTF8Encoding(true);

        // A cancelled dialog or a directory that does not exist writes nothing and reports
        // nothing.
        if (saveFileDialog.ShowDialog() == DialogResult.OK
            && Directory.Exists(Path.GetDirectoryName(saveFileDialog.FileName)))
        {
            // GetBytes leaves out the byte-order mark, so the preamble is prepended by hand.
            File.WriteAllBytes(saveFileDialog.FileName,
                encoding.GetPreamble().Concat(encoding.GetBytes(text)).ToArray());
        }
    }
}
