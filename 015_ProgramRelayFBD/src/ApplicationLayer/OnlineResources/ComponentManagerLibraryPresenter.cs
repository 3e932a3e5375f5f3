/*
 * Shows the on-disk component library in the component manager and moves components between that
 * library, the open project and folders the user picks. Loading scans the library folder on a
 * background task for "*.tpl" and "*.dvtp" files. It reads metadata from zipped files and records
 * each file under its unique and modification ids in a shared dictionary, which the install,
 * remove and export steps later use to find the file. Unzipped files are collected as old
 * components and reported through an event; once the user confirms, they are backed up, converted
 * in place and loaded. List updates, log messages and Loaded are posted back to the
 * SynchronizationContext captured on the calling thread.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.ModuleComponents;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Brand = Jalmenex.ExternalInterfaces.Brand;
using Jalmenex.ApplicationLayer;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.ApplicationLayer.Importing;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    public class ComponentManagerLibraryPresenter : ComponentManagerBasePresenter<ComponentMetaDataBase>
    {
        /// <summary>
        /// Name of the backup folder created beside the library folder, in the library folder's
        /// parent directory.
        /// </summary>
        const string BackupDirName = "OldComponent";
        private static readonly string LibraryPath = Brand.Current.LibraryComponentAdress;
        /// <summary>
        /// Worked example: a library path of "C:\Data\Library" gives a parent of "C:\Data", so old
        /// files are backed up into "C:\Data\OldComponent". Both values are read once, when the
        /// type is first used.
        /// </summary>
        private static readonly string BackUpDirectory = Path.Combine(Directory.GetParent(LibraryPath).FullName, BackupDirName);
        private readonly OldNetDeviceConverter _netDeviceConverter;

        private readonly IMessageLog _logger;
        private readonly ImportComponentToProjectService _importComponentToProject;
        private readonly ComponentManagerProjectStatusSynchronizer _synchronizer;
        /// <summary>
        /// Unzipped template files found by the last scan, kept until OldComponentConvertion
        /// converts them and clears the list.
        /// </summary>
        private readonly List<string> _oldMacroFiles;
        private readonly List<string> _oldDeviceFiles;
        /// <summary>
        /// Maps UniqueId to ModificationId to file path, so two modifications of one component can
        /// both be listed. For example, A/M1 and A/M2 both load, but a second file holding A/M1 is
        /// skipped.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Guid, string>> _componentFiles;
        public event EventHandler Loaded;
        public event OldComponentFoundHandler OldComponentFoundEvent;

        /// <summary>
        /// The string passed to the handler is the backup directory that old files will be copied
        /// into before conversion.
        /// </summary>
        public delegate void OldComponentFoundHandler(object sender, string backupDirectory);

        public ComponentManagerLibraryPresenter(ImportComponentToProjectService importComponentToProject, ISelectionHeaderView view, IMessageLog logger,
            ComponentManagerProjectStatusSynchronizer synchronizer) : base(view)
        {
            _importComponentToProject = importComponentToProject;
            _synchronizer = synchronizer;
            _logger = logger;
            _oldMacroFiles = new List<string>();
            _oldDeviceFiles = new List<string>();
            _componentFiles = new Dictionary<Guid, Dictionary<Guid, string>>();
            _netDeviceConverter = new OldNetDeviceConverter();
        }

        /// <summary>
        /// Must be called on a thread with a SynchronizationContext, because every result from the
        /// background scan is posted back to it.
        /// </summary>
        public void LoadLibraryComponentsInfo()
        {
            CreateLibraryDirectory();
            var synchContext = SynchronizationContext.Current;
            Task.Factory.StartNew(
                () =>
                    {
                        // The old-file lists are rebuilt on each scan. Files that already have a
                        // dictionary entry are skipped, so a rescan after an import only adds the
                        // new files.
                        _oldMacroFiles.Clear();
                        _oldDeviceFiles.Clear();
                        _oldMacroFiles.AddRange(TryLoadComponents(LibraryPath, "*.tpl", synchContext));
                        _oldDeviceFiles.AddRange(TryLoadComponents(LibraryPath, "*.dvtp", synchContext));

                        // When old files exist, Loaded is not raised here; OldComponentConvertion
                        // raises it on both the confirm and the decline path.
                        if (_oldMacroFiles.Any() || _oldDeviceFiles.Any())
                        {
                            synchContext.Post(obj =>
                            {
                                OldComponentFoundEvent?.Invoke(this, BackUpDirectory);
                            }, null);
                        }
                        else
                        {
                            synchContext.Post(obj => { FireLoaded(); }, null);
                        }
                    });
        }

        /// <summary>
        /// Loads each zipped file matching the pattern in the folder or its subfolders, and returns
        /// the unzipped ones as old-format files. A file that throws is logged and is neither
        /// loaded nor returned.
        /// </summary>
        private IEnumerable<string> TryLoadComponents(string path, string searchPattern, SynchronizationContext synchContext)
        {
            var oldMacroFiles = new List<string>();
            var componentFiles = Directory.GetFiles(path, searchPattern, SearchOption.AllDirectories);
            foreach (var componentFile in componentFiles)
            {
                try
                {
                    // A path already recorded under any component means this file was loaded by an
                    // earlier scan.
                    if (_componentFiles.Any(c => c.Value.ContainsValue(componentFile)))
                    {
                        continue;
                    }
                    if (Zipper.IsZipped(componentFile))
                    {
                        LoadComponent(componentFile, synchContext);
                        continue;
                    }
                    
                    oldMacroFiles.Add(componentFile);
                }
                catch (Exception)
                {
                    AddError(string.Format(Resources.LibraryFileError, componentFile), synchContext);
                }
            }
            return oldMacroFiles;
        }

        /// <summary>
        /// Declining only raises Loaded and leaves the old-file lists as they are. Confirming
        /// converts every collected template and then every device file, one file at a time, so one
        /// failure is logged and the rest still run.
        /// </summary>
        public void OldComponentConvertion(bool isConfirmed)
        {
            if (!isConfirmed)
            {
                FireLoaded();
                return;
            }

            var synchContext = SynchronizationContext.Current;
            // The macro converter is created on the calling thread, before the work moves to the
            // background task.
            var converter = _importComponentToProject.CreateMacroConverter();
            Task.Factory.StartNew(() =>
            {
                if (!Directory.Exists(BackUpDirectory))
                {
                    Directory.CreateDirectory(BackUpDirectory);
                }

                foreach (var oldMacroFile in _oldMacroFiles)
                {
                    LoadOldComponent(converter, oldMacroFile, oldMacroFile, BackUpDirectory, synchContext);
                }
                _oldMacroFiles.Clear();

                foreach (var oldDeviceFile in _oldDeviceFiles)
                {
                    LoadOldComponent(_netDeviceConverter, oldDeviceFile, oldDeviceFile, BackUpDirectory, synchContext);
                }
                _oldDeviceFiles.Clear();

                synchContext.Post(obj => { FireLoaded(); }, null);
            });
        }

        /// <summary>
        /// The backup copy is made before conversion, so the original bytes survive a failed
        /// convert. After conversion the file is read back through LoadComponent as a zipped
        /// component. An UnauthorizedAccessException at any step is reported against the backup
        /// directory.
        /// </summary>
        private void LoadOldComponent(IOldComponentConverter converter, string sourceFileName, string destinationFileName, string backUpDirectory, SynchronizationContext synchContext)
        {
            // The backup name is the source file name inside the backup directory, passed through
            // IndexFileNameIfNeeded before the copy overwrites any file with that name.
            var backnewDest = Path.Combine(backUpDirectory, Path.GetFileName(sourceFileName));
            backnewDest = IndexFileNameIfNeeded(backnewDest);
            try
            {
                File.Copy(sourceFileName, backnewDest, true);
                converter.Convert(sourceFileName, destinationFileName);
                LoadComponent(destinationFileName, synchContext);
                AddSuccess(string.Format(Resources.ComponentConverted, sourceFileName), synchContext);
            }
            catch (UnauthorizedAccessException)
            {
                AddError(string.Format(Resources.UnAutorizedDirectory, backUpDirectory), synchContext);
            }
            catch (Exception)
            {
                AddError(string.Format(Resources.ComponentConvertionError, sourceFileName), synchContext);
            }
        }

        /// <summary>
        /// Reads the metadata on the background thread and records the file. Only
        /// InitializeComponent, which touches the shared component list, is posted to the UI
        /// context.
        /// </summary>
        private void LoadComponent(string componentFile, SynchronizationContext synchContext)
        {
            using (var fileStream = new FileStream(componentFile, FileMode.Open))
            using (var memoryStream = new MemoryStream())
            {
                // The ".mtd" content is decompressed into memory and parsed from there, so the
                // file stream is only needed inside this using block.
                Zipper.Decompress(fileStream, memoryStream, ".mtd");
                var componentMetaData = ComponentMetaDataBase.LoadFromStream(memoryStream);
                // The first file seen for a given UniqueId and ModificationId pair wins; later
                // files with the same pair are ignored without a message.
                if (IsComponentLoaded(componentMetaData))
                {
                    return;
                }
                AddComponentToDictionary(componentMetaData, componentFile);
                // A null or empty GroupName is replaced by the missing-group resource text, so
                // every loaded component carries at least one group tag.
                componentMetaData.Tags.Add(string.IsNullOrEmpty(componentMetaData.GroupName) ? Resources.ComponentGroupMissing : componentMetaData.GroupName);
                var isLoaded = _importComponentToProject.ContainsResourceByMetaData(componentMetaData);
                SetProjectStatus(componentMetaData, isLoaded);
                synchContext.Post(a => { InitializeComponent(componentMetaData); }, null);
            }
        }

        private bool IsComponentLoaded(ComponentMetaDataBase componentMetaData)
        {
            // Both keys must match. A known UniqueId with a new ModificationId counts as a
            // different component.
            return _componentFiles.ContainsKey(componentMetaData.UniqueId) && _componentFiles[componentMetaData.UniqueId].ContainsKey(componentMetaData.ModificationId);
        }

        private void AddComponentToDictionary(ComponentMetaDataBase componentMetaData, string componentFile)
        {
            // Called only after IsComponentLoaded returned false, so the else branch always adds a
            // new modification under an existing UniqueId and never replaces an entry.
            if (!_componentFiles.ContainsKey(componentMetaData.UniqueId))
            {
                _componentFiles[componentMetaData.UniqueId] = new Dictionary<Guid, string> { { componentMetaData.ModificationId, componentFile } };
            }
            else
            {
                _componentFiles[componentMetaData.UniqueId][componentMetaData.ModificationId] = componentFile;
            }
        }

        /// <summary>
        /// Hooks the component into selection and project-status tracking before adding it to the
        /// list, then raises the categories change so category views rebuild.
        /// </summary>
        private void InitializeComponent(ComponentMetaDataBase component)
        {
            SelectionManager.SubscribeToSelectionEvent(component);
            _synchronizer.ObserveStatus(component);
            ManagerComponents.Add(component);
            FireCategoriesChanging();
        }

        /// <summary>
        /// InProjectState is a nullable bool. Selected items that are true are only reported and
        /// deselected, items that are false are installed, and items that are null are left
        /// untouched. IsReadyToInstalling is reset in finally, including on the early return.
        /// </summary>
        public async Task LoadSelectedComponentsToProject()
        {
            _logger.ClearMessages();
            IsReadyToInstalling = false;
            try
            {
                var alreadyLoadedComponents = ManagerComponents.GetOriginalItems().Where(c => c.IsSelected && c.InProjectState == true);
                foreach (var component in alreadyLoadedComponents)
                {
                    component.IsSelected = false;
                    AddSuccess(string.Format(Resources.ComponentSuccesfullyLoaded, component.Name));
                }

                var notInstalledComponents = ManagerComponents.GetOriginalItems().Where(c => c.IsSelected && c.InProjectState == false).ToList();
                if (notInstalledComponents.Count == 0)
                    return;

                foreach (var notInstalledComponent in notInstalledComponents)
                {
                    SetInstalledState(notInstalledComponent, null, LoadDestination.ToProject);

                }
                // Macros are awaited before devices. Macros are picked by runtime type, while
                // devices are picked by their Type value.
                await LoadMacroesToProject(notInstalledComponents.OfType<MacroMetaData>());
                LoadDeviceToProject(notInstalledComponents.Where(c => c.Type == ComponentTypesEnum.Device));
            }
            finally
            {
                IsReadyToInstalling = true;
            }
        }

        private async Task LoadMacroesToProject(IEnumerable<MacroMetaData> notInstalledMacros)
        {
            foreach (var notInstalledMacro in notInstalledMacros)
            {
                try
                {
                    // Re-checked because importing an earlier macro in this loop refreshes the
                    // status of every listed component sharing an imported UniqueId. That can mark
                    // this one as already in the project.
                    if (notInstalledMacro.InProjectState == true)
                    {
                        notInstalledMacro.IsSelected = false;
                        continue;
                    }

                    // The file comes from the library dictionary, so a missing entry throws
                    // KeyNotFoundException and ends in the generic failure branch.
                    var macroes = (await _importComponentToProject
                        .ImportMacroFromOfflineLibrary(_componentFiles[notInstalledMacro.UniqueId][notInstalledMacro.ModificationId]).WithAggregatedExceptions()).ToList();


                    if (macroes.Any())
                    {
                        AddSuccess(string.Format(Resources.MacroLoadedToProject, notInstalledMacro.Name));
                        notInstalledMacro.IsSelected = false;
                    }
                    else
                    {
                        // An import that returns no macros marks the component as not in the
                        // project and leaves it selected.
                        notInstalledMacro.InProjectState = false;
                    }

                    foreach (var macro in macroes)
                    {
                        var existingMacroComponents = ManagerComponents.GetOriginalItems().Where(c => c.UniqueId == macro.UniqueId);
                        foreach (var singleExistingMacroComponent in existingMacroComponents)
                        {
                            SetProjectStatus(singleExistingMacroComponent, _importComponentToProject.ContainsResourceByMetaData(singleExistingMacroComponent));
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    SetProjectStatus(notInstalledMacro, false);
                    AddError(string.Format(Resources.MacroFileMissing, notInstalledMacro.Name));
                }
                catch (DirectoryNotFoundException)
                {
                    SetProjectStatus(notInstalledMacro, false);
                    AddError(string.Format(Resources.MacroFileMissing, notInstalledMacro.Name));
                }
                catch (AggregateException ex)
                {
                    SetProjectStatus(notInstalledMacro, false);
                    AddError(string.Format(Resources.MacroLoadFail, notInstalledMacro.Name));
                    // Besides the summary line, the innermost exception from the flattened
                    // aggregate is logged in full.
                    AddError(ex.Flatten().GetBaseException().ToString());
                }
                catch (Exception)
                {
                    SetProjectStatus(notInstalledMacro, false);
                    AddError(string.Format(Resources.MacroLoadFail, notInstalledMacro.Name));
                }
            }
        }

        private void SetProjectStatus(ComponentMetaDataBase componentMetaData, bool state)
        {
            componentMetaData.InProjectState = state;
        }

        /// <summary>
        /// Each device file is copied, not converted, into the local net-devices folder. The folder
        /// is created when missing before each copy. On success the component is registered as a
        /// device template and deselected.
        /// </summary>
        private void LoadDeviceToProject(IEnumerable<ComponentMetaDataBase> notInstalledComponents)
        {
            foreach (var component in notInstalledComponents)
            {
                try
                {
                    if (!Directory.Exists(Brand.Current.LocalNetDevicesPath))
                    {
                        Directory.CreateDirectory(Brand.Current.LocalNetDevicesPath);
                    }
                    var sourceFileName = _componentFiles[component.UniqueId][component.ModificationId];
                    var destinationFileName = Path.Combine(Brand.Current.LocalNetDevicesPath, Path.GetFileName(sourceFileName));
                    destinationFileName = IndexFileNameIfNeeded(destinationFileName);
                    // Copies without overwrite, to a name passed through IndexFileNameIfNeeded.
                    // Any failure, including a missing dictionary entry, sets InProjectState to
                    // false.
                    File.Copy(sourceFileName, destinationFileName);
                    if (File.Exists(destinationFileName))
                    {
                        AddSuccess(string.Format(Resources.DeviceLoadedToProject, component.Name, Brand.Current.LocalNetDevicesPath));
                        component.InProjectState = true;
                        component.IsSelected = false;
                        _importComponentToProject.AddDeviceTemplate(component.UniqueId, destinationFileName);
                    }
                }
                catch (Exception)
                {
                    AddError(string.Format(Resources.DeviceFileMissing, component.Name));
                    component.InProjectState = false;
                }
            }
        }


        /// <summary>
        /// Without a context the message is logged on the current thread. The background paths pass
        /// their captured context so logging happens on the UI thread.
        /// </summary>
        private void AddError(string message, SynchronizationContext context = null)
        {
            if (context == null)
            {
                _logger.AddError(message);
                return;
            }
            context.Post(d => _logger.AddError(message), null);
        }

        private void AddSuccess(string message, SynchronizationContext context = null)
        {
            if (context == null)
            {
                _logger.AddSuccess(message);
                return;
            }
            context.Post(d => _logger.AddSuccess(message), null);
        }

        public void FireLoaded()
        {
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each selected component leaves the list before its file is deleted, so a failed delete
        /// logs an error but does not bring the component back. Its dictionary entry also stays in
        /// that case.
        /// </summary>
        public void RemoveSelectedComponents()
        {
            _logger.ClearMessages();
            IsReadyToInstalling = false;
            try
            {
                var components = ManagerComponents.GetOriginalItems().Where(c => c.IsSelected).ToList();
                foreach (var component in components)
                {
                    RemoveComponent(component);

                    try
                    {
                        // Only the modification entry is removed. The UniqueId key stays, possibly
                        // with an empty inner dictionary, which IsComponentLoaded still handles
                        // correctly.
                        File.Delete(_componentFiles[component.UniqueId][component.ModificationId]);
                        (_componentFiles[component.UniqueId]).Remove(component.ModificationId);
                        AddSuccess(string.Format(Resources.ComponentRemoved, component.Name));
                    }
                    catch (Exception)
                    {
                        AddError(string.Format(Resources.ComponentRemoveError, component.Name));
                    }
                }
            }
            finally
            {
                // Once the list is empty the filter is cleared and categories are refreshed, so no
                // stale category or filter stays visible.
                if (!ManagerComponents.Any())
                {
                    ClearFilter();
                    FireCategoriesChanging();
                }

                IsReadyToInstalling = true;
            }
        }
        private void RemoveComponent(ComponentMetaDataBase component)
        {
            _synchronizer.Unsubscribe(component);
            SelectionManager.UnSubscribeToSelectionEvent(component);
            ManagerComponents.Remove(component);
        }

        /// <summary>
        /// Copies the chosen files into the library folder and then rescans it. Cancelling the
        /// dialog returns without a rescan. A file that fails to copy is logged and the others
        /// still go through.
        /// </summary>
        public async Task ImportComponents()
        {
            _logger.ClearMessages();
            CreateLibraryDirectory();

            var filter = Resources.ImportToLibraryFilter;
            using (var dialog = new OpenFileDialog
            {
                Filter = filter,
                Multiselect = true,
                RestoreDirectory = true,
                Title = Resources.ImportToLibraryTitle
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                foreach (var sourceFile in dialog.FileNames)
                {
                    try
                    {
                        // The destination keeps the source file name inside the library folder,
                        // passed through IndexFileNameIfNeeded.
                        var destinationFile = IndexFileNameIfNeeded(Path.Combine(LibraryPath, Path.GetFileName(sourceFile)));
                        await CopyFileAsync(sourceFile, destinationFile);
                    }
                    catch (Exception)
                    {
                        AddError(string.Format(Resources.LibraryImportCopyException, sourceFile));
                    }
                }
            }
            LoadLibraryComponentsInfo();
        }

        /// <summary>
        /// Writes each selected component's library file into a chosen folder. Components are
        /// deselected only after a successful copy, so failed ones stay selected for another try.
        /// </summary>
        public async Task ExportComponents()
        {
            _logger.ClearMessages();
            var componentsToExport = ManagerComponents.Where(c => c.IsSelected).ToList();
            if (!componentsToExport.Any())
            {
                return;
            }

            using (var folderDialog = new FolderBrowserDialog
            {
                Description = Resources.ExportFromLibraryTitle
            })
            {
                if (folderDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                var path = folderDialog.SelectedPath;
                foreach (var componentMetaData in componentsToExport)
                {
                    try
                    {
                        var sourceFile = _componentFiles[componentMetaData.UniqueId][componentMetaData.ModificationId];
                        var destinationFile = IndexFileNameIfNeeded(Path.Combine(path, Path.GetFileName(sourceFile)));
                        await CopyFileAsync(sourceFile, destinationFile);
                        AddSuccess(string.Format(Resources.ExportFromLibrarySuccess, componentMetaData.Name, destinationFile));
                        componentMetaData.IsSelected = false;
                    }
                    catch (KeyNotFoundException)
                    {
                        AddError(string.Format(Resources.LibraryExportFileMissing, componentMetaData.Name));
                    }
                    catch (FileNotFoundException)
                    {
                        AddError(string.Format(Resources.LibraryExportFileMissing, componentMetaData.Name));
                    }
                    catch (UnauthorizedAccessException)
                    {
                        AddError(string.Format(Resources.LibraryExportWriteError, componentMetaData.Name, path));
                    }
                    catch (Exception)
                    {
                        AddError(string.Format(Resources.LibraryExportUnknownException, componentMetaData.Name));
                    }
                }
            }
        }

        /// <summary>
        /// The source is opened read-only, and File.Create creates or truncates the destination
        /// before the asynchronous stream copy.
        /// </summary>
        private static async Task CopyFileAsync(string sourcePath, string destinationPath)
        {
            using (Stream source = File.Open(sourcePath, FileMode.Open, FileAccess.Read))
            {
                using (Stream destination = File.Create(destinationPath))
                {
                    await source.CopyToAsync(destination);
                }
            }
        }

        /// <summary>
        /// Only a permissions failure is caught and logged; any other error while creating the
        /// folder propagates to the caller.
        /// </summary>
        private void CreateLibraryDirectory()
        {
            try
            {
                if (!Directory.Exists(LibraryPath))
                {
                    Directory.CreateDirectory(LibraryPath);
                }
            }
            catch (UnauthorizedAccessException)
            {
                AddError(string.Format(Resources.UnAutorizedDirectory, LibraryPath));
            }
        }
    }
}
