/*
 * Keeps a component library folder on disk in step with the manager list and the open project. A
 * background scan reads each packed .tpl (macro) or .dvtp (device) file's metadata, records its
 * path in _componentFiles and posts the component to the UI thread for display. Files that are not
 * packed are gathered as old components: if any turn up, OldComponentFoundEvent fires and the
 * caller must answer through OldComponentConvertion, which backs them up, converts and loads them
 * before Loaded fires; otherwise Loaded fires straight away. Installing, removing and exporting
 * all find a component's file through _componentFiles, and log messages from background work are
 * posted through a captured SynchronizationContext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;
using Wintellect.Threading.AsyncProgModel;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    public class ComponentManagerLibraryPresenter : ComponentManagerBasePresenter<ComponentMetaDataBase>
    {
        /// <summary>
        /// The handler receives the full path of the folder where originals are copied before
        /// conversion.
        /// </summary>
        public delegate void OldComponentFoundHandler(object sender, string backupDirectory);
        private const string BackupDirName = "OldComponent";
        /// <summary>
        /// Both paths are read once, when the type is first used, so a later change to the brand's
        /// library address is not picked up.
        /// </summary>
        private static readonly string LibraryPath = Brand.Current.LibraryComponentAdress;
        /// <summary>
        /// The backup folder is a sibling of the library folder: a library at C:\Data\Library gives
        /// C:\Data\OldComponent.
        /// </summary>
        private static readonly string BackUpDirectory = Path.Combine(Directory.GetParent(LibraryPath).FullName,BackupDirName);
        private readonly OldMacroConverter _macroConverter;
        private readonly OldNetDeviceConverter _netDeviceConverter;
        private readonly IMessageLog _logger;
        private readonly ComponentManagerProjectStatusSynchronizer _synchronizer;
        /// <summary>
        /// Filled by the last scan and drained by OldComponentConvertion, so the scan must finish
        /// before conversion is confirmed.
        /// </summary>
        private readonly List<string> _oldMacroFiles;
        private readonly List<string> _oldDeviceFiles;
        /// <summary>
        /// Outer key is UniqueId, inner key is ModificationId, value is the file path, so several
        /// versions of one component can be held at once.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Guid,string>> _componentFiles;

        public event EventHandler Loaded; 

        public event OldComponentFoundHandler OldComponentFoundEvent;

        public ComponentManagerLibraryPresenter(IMacroContainer container, Jalmenex.ExternalInterfaces.ISelectionHeaderView view, IMessageLog logger, ComponentManagerProjectStatusSynchronizer synchronizer) : base(container, view)
        {
            _synchronizer = synchronizer;
            _logger = logger;
            _oldMacroFiles=new List<string>();
            _oldDeviceFiles=new List<string>();
            _componentFiles=new Dictionary<Guid, Dictionary<Guid,string>>();
            _macroConverter = new OldMacroConverter(container);
            _netDeviceConverter = new OldNetDeviceConverter();
        }

        /// <summary>
        /// Must be called on a thread that has a SynchronizationContext, because every result,
        /// message and event from the background task is posted back through the context captured
        /// here.
        /// </summary>
        public void LoadLibraryComponentsInfo()
        {
            CreateLibraryDirectory();
            var synchContext = SynchronizationContext.Current;
            Task.Factory.StartNew(() =>
            {
                // The lists are emptied on each scan, but _componentFiles is not, so a rescan
                // after an import adds only files whose paths are not yet known.
                _oldMacroFiles.Clear();
                _oldDeviceFiles.Clear();
                _oldMacroFiles.AddRange(TryLoadComponents(LibraryPath, "*.tpl",synchContext));
                _oldDeviceFiles.AddRange(TryLoadComponents(LibraryPath, "*.dvtp",synchContext) );

                // Exactly one of the two signals is raised: when old files exist, Loaded is held
                // back until OldComponentConvertion runs.
                if (_oldMacroFiles.Any() || _oldDeviceFiles.Any())
                {
                    synchContext.Post((o) =>
                    {
                        OldComponentFoundEvent?.Invoke(this, BackUpDirectory);
                    }, null);
                }
                else
                {
                    synchContext.Post((o)=> FireLoaded(), null);
                }
            });
        }

        /// <summary>
        /// Searches the folder and its subfolders, loads packed files at once and returns the
        /// unpacked ones for conversion; a failure on one file is logged and the loop moves on to
        /// the next.
        /// </summary>
        private IEnumerable<string> TryLoadComponents(string path, string searchPattern, SynchronizationContext synchContext)
        {
            var needConvert = new List<string>();
            var components = Directory.GetFiles(path, searchPattern,SearchOption.AllDirectories);
            foreach (var componentFile in components)
            {
                try
                {
                    // Checks the path against every recorded version of every component, so a file
                    // that is already loaded is neither reloaded nor queued for conversion.
                    if (_componentFiles.Any(c => c.Value.ContainsValue(componentFile))) { continue; }

                    if (Zipper.IsZipped(componentFile))
                    {
                        LoadComponent(componentFile,synchContext);
                    }
                    else
                    {
                        needConvert.Add(componentFile);
                    }
                }
                catch (Exception)
                {
                    // The error is posted to the context because this runs on the background task.
                    AddError(
                        string.Format(
                            Properties.Resources.LibraryFileError,
                            componentFile),synchContext);
                }
            }
            return needConvert;
        }

        /// <summary>
        /// When refused, Loaded fires on the calling thread and the old files stay untouched on
        /// disk; they are found again by the next scan.
        /// </summary>
        public void OldComponentConvertion(bool isConfirmed)
        {
            if (!isConfirmed)
            {
                FireLoaded();
                return;
            }
            var synchContext = SynchronizationContext.Current;
            Task.Factory.StartNew(() =>
            {
                if (!Directory.Exists(BackUpDirectory))
                {
                    Directory.CreateDirectory(BackUpDirectory);
                }
                foreach (var oldComponent in _oldMacroFiles)
                {
                    // Source and destination are the same path, so the converted file replaces the
                    // original in place once the copy in the backup folder exists.
                    LoadOldComponent(_macroConverter, oldComponent, oldComponent, BackUpDirectory, synchContext);
                }
                // The lists are cleared even if some conversions failed, because LoadOldComponent
                // logs its own errors and never throws.
                _oldMacroFiles.Clear();

                foreach (var oldComponent in _oldDeviceFiles)
                {
                    LoadOldComponent(_netDeviceConverter, oldComponent, oldComponent, BackUpDirectory, synchContext);
                }
                _oldDeviceFiles.Clear();

                // Loaded is posted only after both kinds of old file have been handled.
                synchContext.Post((o) => FireLoaded(), null);
            });
        }
  
        /// <summary>
        /// The copy comes before the conversion, so if the backup cannot be written the original is
        /// never overwritten. The backup name goes through IndexFileNameIfNeeded, and the copy
        /// overwrites any file already at that name.
        /// </summary>
        private void LoadOldComponent(IOldComponentConverter converter, string sourceFileName, string destinationFileName, string backUpDirectory, SynchronizationContext synchContext)
        {
            var backUpFileName = Path.Combine(backUpDirectory, Path.GetFileName(sourceFileName));
            backUpFileName = IndexFileNameIfNeeded(backUpFileName);

            try
            {
                File.Copy(sourceFileName, backUpFileName, true);
                converter.Convert(sourceFileName, destinationFileName);
                LoadComponent(destinationFileName, synchContext);
                AddSuccess(string.Format(Properties.Resources.ComponentConverted,sourceFileName), synchContext);
            }
            catch (UnauthorizedAccessException)
            {
                // An access error is reported against the backup folder rather than the component
                // file.
                AddError(string.Format(Properties.Resources.UnAutorizedDirectory, backUpDirectory), synchContext);
            }
            catch (Exception)
            {
                AddError(string.Format(Properties.Resources.ComponentConvertionError, sourceFileName), synchContext);
            }
        }
 
        /// <summary>
        /// Opens the packed file, unpacks the ".mtd" entry into memory and parses the metadata. If
        /// that UniqueId and ModificationId pair is already recorded, the first file found wins and
        /// this one is ignored. Project status is worked out on the background thread, while adding
        /// to the list is posted to the UI thread.
        /// </summary>
        private void LoadComponent(string componentFile, SynchronizationContext synchContext)
        {
            using (FileStream stream = new FileStream(componentFile, FileMode.Open))
            using (MemoryStream buffer = new MemoryStream())
            {
                Zipper.Decompress(stream,buffer, ".mtd");
                var componentMetaData = ComponentMetaDataBase.LoadFromStream(buffer);
                if(IsComponentLoaded(componentMetaData)) {return;}

                AddComponentToDictionary(componentMetaData, componentFile);
                // Each component gets a tag with its group name, or the missing-group text when
                // the name is null or empty.
                componentMetaData.Tags.Add(string.IsNullOrEmpty(componentMetaData.GroupName)
                    ? Properties.Resources.ComponentGroupMissing
                    : componentMetaData.GroupName);


                SetProjectStatus(componentMetaData, IsComponentInProject(componentMetaData));
                synchContext.Post(a =>InitializeComponent(componentMetaData), null);
            }
        }

        /// <summary>
        /// True only when both ids match; the same UniqueId with another ModificationId counts as a
        /// separate, not yet loaded version.
        /// </summary>
        private bool IsComponentLoaded(ComponentMetaDataBase componentMetaData)
        {
            return _componentFiles.ContainsKey(componentMetaData.UniqueId) &&
                   _componentFiles[componentMetaData.UniqueId].ContainsKey(componentMetaData.ModificationId);
        }

        /// <summary>
        /// Creates the inner dictionary for a new UniqueId, or else adds or overwrites the entry
        /// for this ModificationId.
        /// </summary>
        private void AddComponentToDictionary(ComponentMetaDataBase componentMetaData, string componentFile)
        {
            if (!_componentFiles.ContainsKey(componentMetaData.UniqueId))
            {
                _componentFiles[componentMetaData.UniqueId] = new Dictionary<Guid, string>{{componentMetaData.ModificationId,componentFile}};
                return;
            }
            _componentFiles[componentMetaData.UniqueId][componentMetaData.ModificationId] = componentFile;
        }

        /// <summary>
        /// Runs on the UI thread; RemoveComponent undoes these registrations.
        /// </summary>
        private void InitializeComponent(ComponentMetaDataBase component)
        {
            SelectionManager.SubscribeToSelectionEvent(component);
            _synchronizer.ObserveStatus(component);
            ManagerComponents.Add(component);
            FireCategoriesChanging();
        }

        /// <summary>
        /// IsReadyToInstalling stays false for the whole run and is set back in the finally block,
        /// even when a step throws. Selected components already in the project are only deselected
        /// and reported. The rest are marked through SetInstalledState, then the macros are
        /// imported and awaited before the devices are copied.
        /// </summary>
        public async Task LoadSelectedComponentsToProject()
        {
            _logger.ClearMessages();
            IsReadyToInstalling = false;
            try
            {
                foreach (var component in ManagerComponents.GetOriginalItems().Where(
                    c => c.IsSelected == true && c.InProjectState==true))
                {
                    component.IsSelected = false;
                        AddSuccess(string.Format(Properties.Resources.ComponentSuccesfullyLoaded, component.Name));
                }

                // Materialised with ToList because the later steps change IsSelected and
                // InProjectState, which this filter reads.
                var componentsToLoad = ManagerComponents.GetOriginalItems().Where(c => c.IsSelected == true && c.InProjectState == false).ToList();
                if (componentsToLoad.Count != 0)
                {
                    foreach (var component in componentsToLoad)
                    {
                        SetInstalledState(component,null,LoadDestination.ToProject);
                    }

                        await LoadMacroesToProject(componentsToLoad.OfType<MacroMetaData>());
                    
                   // Devices are picked by their Type value, not by their runtime class.
                   LoadDeviceToProject(componentsToLoad.Where(c=>c.Type==ComponentTypesEnum.NetDevice));
                }
            }
            finally
            {
                IsReadyToInstalling = true;
            }
        }

        /// <summary>
        /// Each macro is handled on its own, so a failure marks just that macro as not in the
        /// project and the loop goes on.
        /// </summary>
        private async Task LoadMacroesToProject(IEnumerable<MacroMetaData> notInstalledMacros)
        {
            foreach (var notInstalledMacro in notInstalledMacros)
            {
                try
                {
                    if (notInstalledMacro.InProjectState == true)
                    {
                        notInstalledMacro.IsSelected = false;
                        continue;
                    }
                    // The file is found through both ids; a missing entry throws
                    // KeyNotFoundException, which falls to the last catch. The iterator runs under
                    // AsyncEnumerator, and its failures may come wrapped, which is why there is an
                    // AggregateException branch.
                    var macroes = (await TaskExtensions.WithAggregatedExceptions(Task<IEnumerable<Macro>>.Factory.FromAsyncEnumerator
                        (ae => LoadMacroToProject(ae, _componentFiles[notInstalledMacro.UniqueId][notInstalledMacro.ModificationId])))).ToList();
                    if (macroes.Any())
                    {
                        AddSuccess(string.Format(Properties.Resources.MacroLoadedToProject, notInstalledMacro.Name));
                        notInstalledMacro.IsSelected = false;
                    }
                    else
                    {
                        // With nothing imported the macro stays selected and is shown as not in
                        // the project.
                        notInstalledMacro.InProjectState = false;
                    }

                    // One file can hold several macros, so the status of every listed version
                    // sharing an imported UniqueId is recomputed; only the version whose
                    // ModificationId matches the container's IdLastUpdating ends up marked as in
                    // the project.
                    foreach (var macro in macroes)
                    {
                        foreach (var m in ManagerComponents.GetOriginalItems().Where(c=>c.UniqueId==macro.UniqueId))
                        {
                            SetProjectStatus(m, IsComponentInProject(m));
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    SetProjectStatus(notInstalledMacro,false);
                    AddError(String.Format(Properties.Resources.MacroFileMissing, notInstalledMacro.Name));
                }
                catch (DirectoryNotFoundException)
                {
                    SetProjectStatus(notInstalledMacro, false);
                    AddError(String.Format(Properties.Resources.MacroFileMissing, notInstalledMacro.Name));
                }
                catch (AggregateException aggregateException)
                {
                    SetProjectStatus(notInstalledMacro,false);
                    AddError(String.Format(ProgramRelayFBD.Properties.Resources.MacroLoadFail, notInstalledMacro.Name));
                    // The innermost cause after flattening is logged in full as a second message.
                    AddError(aggregateException.Flatten().GetBaseException().ToString());
                }
                catch (Exception)
                {
                    SetProjectStatus(notInstalledMacro,false);
                    AddError(String.Format(Properties.Resources.MacroLoadFail, notInstalledMacro.Name));
                }
            }
        }

        /// <summary>
        /// AsyncEnumerator iterator: takes the macros out of the file, drops those already in the
        /// project, and throws InvalidOperationException when none remain, which the caller reports
        /// as a load failure. The yield waits for ImportMacros, and its result becomes ae.Result.
        /// The file stream stays open across the yield until the iterator ends.
        /// </summary>
        private IEnumerator<int> LoadMacroToProject(AsyncEnumerator<IEnumerable<Macro>> ae, string macroFileName)
        {
            var loader = MacroContainer.GetMacroesLoader();
            using (FileStream stream = new FileStream(macroFileName, FileMode.Open))
            {
                var macroesToLoad = loader.ExtractMacros(stream).Where(
                    m=> !IsComponentInProject(m.MetaData)).ToList();
                if (macroesToLoad.Count == 0)
                {
                    throw new InvalidOperationException();
                }
                yield return loader.ImportMacros(macroesToLoad).WithAwaiter(ae);
                var macroes = ae.GetTaskResult();
                ae.Result = macroes;
            }
        }

        private void SetProjectStatus(ComponentMetaDataBase componentMetaData, bool state)
        {
            componentMetaData.InProjectState = state;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as (macro test) || (device test). A
        /// macro counts only when the container holds its UniqueId with the same update id: a
        /// library macro one ModificationId behind the project gives false. A net device counts as
        /// soon as its UniqueId is present.
        /// </summary>
        private bool IsComponentInProject(ComponentMetaDataBase libraryComponent)
        {
            return (libraryComponent.Type==ComponentTypesEnum.UserMacro 
                && MacroContainer.ListMacroes.ContainsKey(libraryComponent.UniqueId) 
                && MacroContainer.ListMacroes[libraryComponent.UniqueId].IdLastUpdating== libraryComponent.ModificationId)
                || libraryComponent.Type == ComponentTypesEnum.NetDevice
                && MacroContainer.GetNetDevicesContainer().ContainsKey(libraryComponent.UniqueId);

           
        }

        /// <summary>
        /// Copies each device file into the local net device folder, creating the folder first, and
        /// records the new path under the device's UniqueId, replacing any earlier path for that
        /// id.
        /// </summary>
        private void LoadDeviceToProject( IEnumerable<ComponentMetaDataBase> notInstalledComponents)
        {
            foreach (var notInstalledComponent in notInstalledComponents)
            {
                
                try
                {
                    if (!Directory.Exists(Brand.Current.LocalNetDevicesPath))
                    {
                        Directory.CreateDirectory(Brand.Current.LocalNetDevicesPath);
                    }
                    var componentFile = _componentFiles[notInstalledComponent.UniqueId][notInstalledComponent.ModificationId];
                    string newFilename = Path.Combine(Brand.Current.LocalNetDevicesPath,Path.GetFileName(componentFile));
                    newFilename = IndexFileNameIfNeeded(newFilename);
                    // Copies without overwrite, so an existing file at the target name throws and
                    // is reported by the catch below.
                    File.Copy(componentFile, newFilename);
                    if (File.Exists(newFilename))
                    {
                        AddSuccess(string.Format(Properties.Resources.DeviceLoadedToProject, notInstalledComponent.Name, Brand.Current.LocalNetDevicesPath));
                        notInstalledComponent.InProjectState = true;
                        notInstalledComponent.IsSelected = false;
                        MacroContainer.GetNetDevicesContainer()[notInstalledComponent.UniqueId] = newFilename;
                    }
                }
                catch (Exception)
                {
                    // Any failure, including a missing path entry, a missing source file or a copy
                    // error, is reported with the missing-file text.
                    AddError(string.Format(Properties.Resources.DeviceFileMissing, notInstalledComponent.Name));
                    notInstalledComponent.InProjectState = false;
                }
            }
        }

        /// <summary>
        /// With no context the message is logged on the current thread; background callers pass the
        /// captured context so the log is only touched where the context runs its posts.
        /// </summary>
        private void AddError(string message, SynchronizationContext context=null)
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

        /// <summary>
        /// Raised on the caller's thread; the scan and conversion paths post it to the UI context.
        /// </summary>
        public void FireLoaded()
        {
            Loaded?.Invoke(this,EventArgs.Empty);
        }

        /// <summary>
        /// Works on a snapshot list because RemoveComponent changes ManagerComponents during the
        /// loop. The component leaves the list before its file is deleted, so if deletion fails it
        /// is gone from view while its file and map entry remain.
        /// </summary>
        public void RemoveSelectedComponents()
        {
            _logger.ClearMessages();
            IsReadyToInstalling = false;
            try
            {
                foreach (var component in ManagerComponents.GetOriginalItems().Where(c => c.IsSelected == true).ToList())
                {
                    RemoveComponent(component);
                    try
                    {
                        File.Delete(_componentFiles[component.UniqueId][component.ModificationId]);
                        _componentFiles[component.UniqueId].Remove(component.ModificationId);
                        AddSuccess(String.Format(Properties.Resources.ComponentRemoved, component.Name));
                    }
                    catch (Exception)
                    {
                        AddError(String.Format(Properties.Resources.ComponentRemoveError, component.Name));
                    }
                }
            }
            finally
            {
                // When the list ends up empty, the filter is cleared and the categories are
                // refreshed so no stale filter hides later items.
                if (!ManagerComponents.Any())
                {
                    ClearFilter();
                    FireCategoriesChanging();
                }
                IsReadyToInstalling = true;
            }

        }

        /// <summary>
        /// Undoes InitializeComponent: status observation and selection events are dropped before
        /// the item leaves the list.
        /// </summary>
        private void RemoveComponent(ComponentMetaDataBase component)
        {
            _synchronizer.Unsubscribe(component);
            SelectionManager.UnSubscribeToSelectionEvent(component);
            ManagerComponents.Remove(component);
        }

        /// <summary>
        /// Copies each chosen file into the library root under a name from IndexFileNameIfNeeded,
        /// one after another; a failed copy is logged and the rest carry on. The rescan afterwards
        /// adds only files whose paths are not yet recorded.
        /// </summary>
        public async void ImportComponents()
        {
            _logger.ClearMessages();
            CreateLibraryDirectory();
            using (var importDialog = new OpenFileDialog
            {               
                Filter = Properties.Resources.ImportToLibraryFilter,
                Multiselect = true,
                RestoreDirectory = true,
                Title = Properties.Resources.ImportToLibraryTitle
            })
            {
                if (importDialog.ShowDialog() == DialogResult.OK)
                {
                    foreach (var fileName in importDialog.FileNames)
                    {
                        try
                        {
                            var newFilePath = IndexFileNameIfNeeded(Path.Combine(LibraryPath, Path.GetFileName(fileName)));
                            await CopyFileAsync(fileName, newFilePath);
                        }
                        catch (Exception)
                        {
                            AddError(String.Format(Properties.Resources.LibraryImportCopyException, fileName));
                        }
                    }

                    LoadLibraryComponentsInfo();
                }
            }
        }

        /// <summary>
        /// Does nothing when no component is selected or the folder dialog is not confirmed. Each
        /// file is copied under a name from IndexFileNameIfNeeded, and the component is deselected
        /// only after its copy succeeds.
        /// </summary>
        public async void ExportComponents()
        {
            _logger.ClearMessages();
            var forExport = ManagerComponents.Where(c => c.IsSelected).ToList();
            if (!forExport.Any()) { return; }
            using (var folderDialog = new FolderBrowserDialog {Description = Properties.Resources.ExportFromLibraryTitle})
            {
                if (folderDialog.ShowDialog()!=DialogResult.OK) { return; }
                var newFolderPath = folderDialog.SelectedPath;
                foreach (var component in forExport)
                {
                    try
                    {
                        var file = _componentFiles[component.UniqueId][component.ModificationId];
                        var newFilePath = IndexFileNameIfNeeded(Path.Combine(newFolderPath, Path.GetFileName(file)));
                        await CopyFileAsync(file, newFilePath);
                        AddSuccess(string.Format(Properties.Resources.ExportFromLibrarySuccess, component.Name,newFilePath));
                        component.IsSelected = false;

                    }
                    catch (KeyNotFoundException)
                    {
                        AddError(String.Format(Properties.Resources.LibraryExportFileMissing, component.Name));
                    }
                    catch (FileNotFoundException)
                    {
                        AddError(String.Format(Properties.Resources.LibraryExportFileMissing, component.Name));
                    }
                    catch (UnauthorizedAccessException)
                    {
                        AddError(String.Format(Properties.Resources.LibraryExportWriteError, component.Name,newFolderPath));
                    }
                    catch (Exception)
                    {
                        AddError(String.Format(Properties.Resources.LibraryExportUnknownException, component.Name));
                    }
                }
            }
        }

        /// <summary>
        /// File.Create replaces any file at the destination, so callers pass a name that has
        /// already gone through IndexFileNameIfNeeded.
        /// </summary>
        private static async Task CopyFileAsync(string sourcePath, string destinationPath)
        {
            using(var sourceStream = File.Open(sourcePath, FileMode.Open, FileAccess.Read))
            using (var destinationStream = File.Create(destinationPath))
            {
                await sourceStream.CopyToAsync(destinationStream);
            }
        }

        /// <summary>
        /// Only access errors are caught and logged on the current thread; any other failure goes
        /// to the caller.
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
                AddError(string.Format(Properties.Resources.UnAutorizedDirectory, LibraryPath));
            }
        }
    }
}
