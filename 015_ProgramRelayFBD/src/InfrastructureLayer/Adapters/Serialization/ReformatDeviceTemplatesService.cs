/*
 * Converts device template files with the .dvtp extension into .dvtpe files and keeps each
 * original under a new name. ConvertFiles marks which names need conversion. When none do, it does
 * no work; otherwise it runs ConvertFilesInternal behind a marquee progress form. The result keeps
 * the input order, with each converted file replaced by its new name.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization
{
    internal sealed class ReformatDeviceTemplatesService : IReformatDeviceTemplatesService
    {
        #region Fields

        private readonly IShowProgressForm _showProgressForm;
        private readonly IMoveFileService _moveFileService;
        private readonly IRunProjectJsonConverter _runProjectJsonConverter;
        private readonly IGetAvailableFileNameService _getAvailableFileNameService;

        #endregion

        #region Constructors

        public ReformatDeviceTemplatesService(
            IShowProgressForm showProgressForm,
            IMoveFileService moveFileService,
            IRunProjectJsonConverter runProjectJsonConverter,
            IGetAvailableFileNameService getAvailableFileNameService)
        {
            _showProgressForm = showProgressForm;
            _moveFileService = moveFileService;
            _runProjectJsonConverter = runProjectJsonConverter;
            _getAvailableFileNameService = getAvailableFileNameService;
        }

        #endregion

        #region Implements IReformatDeviceTemplatesService

        /// <inheritdoc />
        public async Task<IEnumerable<string>> ConvertFiles(IEnumerable<string> fileNames)
        {
            // The extension match ignores case, so A.DVTP counts too; the list is built once, so
            // the input is enumerated only a single time.
            var fileNameList = fileNames.Select(item => (item,
                    Path.GetExtension(item)
                        .Equals(".dvtp", System.StringComparison.InvariantCultureIgnoreCase)))
                .ToList();

            if (!fileNameList.Any(item => item.Item2))
            {
                // Nothing needs converting, so the names come back unchanged and no progress form
                // is shown.
                return fileNameList.Select(item => item.item);
            }

            var viewModel = new ProgressViewModel
            {
                Text = Resources.ReformatProject_Progress,
                IsMarqueStyle = true
            };

            return await _showProgressForm.Show(
                viewModel,
                Brand.Current.AppTitle,
                async () => await ConvertFilesInternal(fileNameList).ToListAsync());
        }

        #endregion

        #region Private methods

        /// <summary>
        /// For dir/a.dvtp the converter writes to the name the service returns for dir/a.dvtpe,
        /// then the original moves to the name it returns for dir/a (old).dvtp. Converting before
        /// moving means a converter failure leaves the original in place and stops the sequence. A
        /// null directory part throws InvalidOperationException.
        /// </summary>
        private async IAsyncEnumerable<string> ConvertFilesInternal(
            IEnumerable<(string FileName, bool NeedsConversion)> files)
        {
            foreach ((string fileName, bool needsConversion) in files)
            {
                if (!needsConversion)
                {
                    yield return fileName;
                    continue;
                }

                string newFileName = _getAvailableFileNameService.Get(Path.ChangeExtension(fileName, "dvtpe"));
                await _runProjectJsonConverter.Run(fileName, newFileName);
                string oldFile = _getAvailableFileNameService.Get(Path.Combine(
                    Path.GetDirectoryName(fileName) ?? throw new InvalidOperationException(),
                    Path.GetFileNameWithoutExtension(fileName) + " (old)" + Path.GetExtension(fileName)));
                _moveFileService.Move(fileName, oldFile);
                yield return newFileName;
            }
        }

        #endregion
    }
}
