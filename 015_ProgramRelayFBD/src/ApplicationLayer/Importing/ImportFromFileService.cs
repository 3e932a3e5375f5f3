/*
 * Drives an interactive import. It asks for a file with filters that depend on the target device,
 * optionally converts the file, then imports it. Failures are reported through the message
 * presenter instead of being propagated.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    public sealed class ImportFromFileService
    {
        private readonly IImportComponentToProject _importComponentToProject;
        private readonly IShouldRunConveter _shouldRunConveter;
        private readonly IRunMacroConverterService _runMacroConverter;

        internal ImportFromFileService(
            IShouldRunConveter shouldRunConveter,
            IRunMacroConverterService runMacroConverter,
            IImportComponentToProject importComponentToProject)
        {
            _shouldRunConveter = shouldRunConveter;
            _runMacroConverter = runMacroConverter;
            _importComponentToProject = importComponentToProject;
        }

        public async Task Import(
            IOpenFileDialogPresenter openFileDialogPresenter,
            IShowingMessage showingMessage,
            DeviceDescription projectDeviceDescription)
        {
            // Checked before the dialog opens, so a missing description fails without showing any
            // UI.
            if (projectDeviceDescription == null)
            {
                throw new ArgumentNullException(nameof(projectDeviceDescription));
            }

            // Each filter is a "label|pattern" pair. A device that satisfies the ST specification
            // also offers function (.fst) and function block (.fbst) files. Any other device is
            // limited to program files (.tple, .tpl).
            var filters = StSupportedSpecification.Instance.IsSatisfied(projectDeviceDescription)
                ? $"{Resources.FileDialog_AllSupportedFiles} (*.tple;*.tpl;*.fst;*.fbst)|*.tple;*.tpl;*.fst;*.fbst|" +
                  $"{Resources.FileDialog_ProgramFiles} " +
                  $"(*.tple;*.tpl)|*.tple;*.tpl|{Resources.FileDialog_FunctionFiles} " +
                  $"(*.fst)|*.fst|{Resources.FileDialog_FunctionBlockFiles} (*.fbst)|*.fbst"
                : $"{Resources.FileDialog_ProgramFiles} (*.tple;*.tpl)|*.tple;*.tpl";

            string fileName = openFileDialogPresenter
                .ShowOpenFileDialog(Resources.FileChoosing, filters);

            try
            {
                // When conversion is required, the converted file's name replaces the chosen one,
                // and that file is imported instead.
                if (_shouldRunConveter.Should(fileName))
                {
                    fileName = await _runMacroConverter.Convert(fileName);
                }

                await _importComponentToProject.ImportFromFile(fileName);
            }
            catch (ProjectJsonConverterException)    // конвертер вернул ошибку
            {
            }
            catch (ImportDataVersionException err)
            {
                // Reports the version the data requires and does not show error details.
                showingMessage.ShowMessage(string.Format(Resources.Import_HigherApplicationVersionRequired, err.MinRequiredVersion), MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
            catch (Exception e)
            {
                // Any other failure from conversion or import is shown with its details rather
                // than rethrown.
                showingMessage.ShowErrorMessageWithDetails(e);
            }
        }
    }
}
