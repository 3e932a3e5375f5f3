/*
 * Converts a project file into a new file with the "tple" extension while a marquee progress form
 * is shown. After the conversion completes, the source file is moved aside under an "(old)" name
 * and the new file's path is returned. Both target names are passed through the
 * available-file-name service first. A converter failure is shown to the user and then rethrown,
 * so the caller still sees it.
 */
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;

public sealed class RunMacroConverterService : IRunMacroConverterService
{
    private readonly Control _owner;
    private readonly RunProjectJsonConverter _runProjectJsonConverter;
    private readonly ShowProgressForm _showProgressForm;
    private readonly IGetAvailableFileNameService _getAvailableFileNameService;
    private readonly IMoveFileService _moveFileService;

    public RunMacroConverterService(Control owner, ShowProgressForm showProgressForm,
        IGetAvailableFileNameService getAvailableFileNameService, IMoveFileService moveFileService)
    {
        _owner = owner;
        _showProgressForm = showProgressForm;
        // The two file services are required, while the owner and progress form are stored without
        // a null check.
        _getAvailableFileNameService = getAvailableFileNameService ?? throw new ArgumentNullException(nameof(getAvailableFileNameService));
        _moveFileService = moveFileService ?? throw new ArgumentNullException(nameof(moveFileService));
        _runProjectJsonConverter = new RunProjectJsonConverter();
    }

    public async Task<string> Convert(string fileName)
    {
        try
        {
            var progressViewModel = new ProgressViewModel
            {
                IsMarqueStyle = true,
                Text = Resources.ReformatProject_Progress
            };

            // For "C:\p\plant.xyz" the candidate is "C:\p\plant.tple", and the name returned by
            // the available-file-name service is the one the converter writes to.
            var destinationFileName = _getAvailableFileNameService.Get(Path.ChangeExtension(fileName, "tple"));
            // The conversion runs inside the progress form's Show, so control returns here only
            // when Run has finished.
            await _showProgressForm.Show(progressViewModel, Brand.Current.AppTitle,
                () => _runProjectJsonConverter.Run(fileName, destinationFileName, null));

            // For "C:\p\plant.xyz" the candidate is "C:\p\plant (old).xyz". GetDirectoryName
            // returns null for a root path, which raises InvalidOperationException instead of
            // building a path.
            var oldFileName = _getAvailableFileNameService.Get(Path.Combine(Path.GetDirectoryName(fileName) ?? throw new InvalidOperationException(),
                Path.GetFileNameWithoutExtension(fileName) + " (old)" + Path.GetExtension(fileName)));
            // The source is moved only after a successful conversion, so a failed run leaves the
            // original file where it was.
            _moveFileService.Move(fileName, oldFileName);

            return destinationFileName;
        }
        catch (ProjectJsonConverterException cex)
        {
            // Only ProjectJsonConverterException is caught. Its full base-exception text is shown,
            // while any other exception propagates with no dialog.
            Jalmenex.MessageBox.MessageBoxEx.Show(cex.GetBaseException().ToString(), Brand.Current.AppTitle + " - " + Resources.ReformatProject_AppTitle,
                MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation, _owner);
            throw;
        }
    }
}
