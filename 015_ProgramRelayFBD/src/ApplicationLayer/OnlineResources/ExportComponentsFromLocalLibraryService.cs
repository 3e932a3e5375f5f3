/*
 * Copies the files of the given library components, one by one, into a destination folder and
 * reports each outcome through the presenter. A failure for one component is logged and the loop
 * goes on with the next. Only components copied successfully get IsSelected cleared, so failed
 * ones stay selected for another try.
 */
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.Properties;
using System.Collections.Generic;
using System;
using System.IO;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    internal class ExportComponentsFromLocalLibraryService : IExportComponentsFromLocalLibraryService
    {
        private readonly ICopyFileService _copyFileService;

        public ExportComponentsFromLocalLibraryService(ICopyFileService copyFileService)
        {
            this._copyFileService = copyFileService;
        }

        public async Task Export(List<ComponentMetaDataBase> components, string destination,
            IComponentLocalLibraryPresenter presenter)
        {
            foreach (var component in components)
            {
                try
                {
                    // The presenter maps the metadata to a file name; a KeyNotFoundException from
                    // it is reported below the same way as a missing file.
                    var fileName = presenter.GetComponentFileName(LocalLibraryComponentData.FromMetaData(component));
                    // The returned name is the file actually written, which is what the success
                    // message shows.
                    var destinationFileName = await this._copyFileService.CopyFileToPathAsync(fileName, destination);
                    presenter.AddSuccess(string.Format(
                        Resources.ExportFromLibrarySuccess,
                        component.Name,
                        destinationFileName
                    ));
                    component.IsSelected = false;
                }
                catch (KeyNotFoundException)
                {
                    presenter.AddErrorToLog(string.Format(
                        Resources.LibraryExportFileMissing,
                        component.Name
                    ));
                }
                catch (FileNotFoundException)
                {
                    presenter.AddErrorToLog(string.Format(
                        Resources.LibraryExportFileMissing,
                        component.Name
                    ));
                }
                catch (UnauthorizedAccessException)
                {
                    // Access denial is reported with the destination folder, since writing there
                    // is what failed.
                    presenter.AddErrorToLog(string.Format(
                        Resources.LibraryExportWriteError,
                        component.Name,
                        destination
                    ));
                }
                catch (Exception)
                {
                    // Catch-all placed last, since C# requires the more specific handlers above to
                    // come first.
                    presenter.AddErrorToLog(string.Format(
                        Resources.LibraryExportUnknownException,
                        component.Name
                    ));
                }
            }
        }
    }
}
