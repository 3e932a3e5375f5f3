/*
 * Converts a project file to a new file with the "tple" extension while a marquee progress form is
 * shown. It then moves the original aside to a "<name> (old)<ext>" backup in the same folder and
 * returns the new file's path. Both target names pass through the available-file-name service
 * before use. A ProjectJsonConverterException is shown to the user and rethrown, so the caller
 * still sees the failure. The constructor rejects a null name service or move service.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
#pragma warning disable CA1416

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Macros
{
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
            _getAvailableFileNameService = getAvailableFileNameService ?? throw new ArgumentNullException(nameof(getAvailableFileNameService));
            _moveFileService = moveFileService ?? throw new ArgumentNullException(nameof(moveFileService));
			_runProjectJsonConverter = new RunProjectJsonConverter();
		}

        public async Task<string> Convert(string fileName)
        {
            try
            {
                var viewModel = new ProgressViewModel {IsMarqueStyle = true, Text = Properties.Resources.ReformatProject_Progress};
                // Example: "plant.prj" gives the requested name "plant.tple", which the service
                // then turns into the name actually used.
                var destinationFileName = _getAvailableFileNameService.Get(Path.ChangeExtension(fileName, "tple"));

                // Awaiting the progress form means the backup move below happens only after the
                // conversion has finished.
                await _showProgressForm.Show(viewModel, Brand.Current.AppTitle, () => _runProjectJsonConverter.Run(fileName, destinationFileName));

                // Example: "plant.prj" gives "plant (old).prj" in the same directory; a path for
                // which GetDirectoryName returns null, such as a root, throws
                // InvalidOperationException.
                var backUpFileName = _getAvailableFileNameService.Get(Path.Combine(Path.GetDirectoryName(fileName) ?? throw new InvalidOperationException(), $@"{Path.GetFileNameWithoutExtension(fileName)} (old){Path.GetExtension(fileName)}"));
                // The original is moved only after a successful conversion, so if conversion
                // throws, the source file stays where it was.
                _moveFileService.Move(fileName, backUpFileName);

                return destinationFileName;
            }
			catch (ProjectJsonConverterException ex)
            {
                // The whole base exception text, stack trace included, is shown before the rethrow
                // keeps the original stack; other exception types propagate with no message box.
                MessageBoxEx.Show(ex.GetBaseException().ToString(), $"{Brand.Current.AppTitle} - {Properties.Resources.ReformatProject_AppTitle}", MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _owner);
                throw;
			}
        }
    }
}
