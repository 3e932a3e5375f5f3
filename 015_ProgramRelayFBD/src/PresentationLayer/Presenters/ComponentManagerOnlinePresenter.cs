/*
 * Presents online catalogues of macros and network devices and downloads the items the user
 * selects into the open project or into the local library folder. LoadOnlineComponentsInfo asks
 * the proxy for local copies of two config files, deserializes each into entities, and prepares
 * them before adding them to the shared component list. LoadSelectedComponents filters that list
 * by selection, reports items already present, and sends the rest to the project or library
 * loaders. Those loaders run iterator-based AsyncEnumerator routines wrapped as tasks, and every
 * outcome is written to the message log. IsReadyToInstalling is false for the whole of a load run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;
using Jalmenex.Updater;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    public class ComponentManagerOnlinePresenter : ComponentManagerBasePresenter<ComponentManagerOnlineEntity>
    {
        /// <summary>
        /// Both catalogue addresses are asked for a file under this same name, so the macro list
        /// and the device list each come from their own address.
        /// </summary>
        private const string ConfigFileName = "config.xml";

        private readonly IMessageLog _logger;
        private readonly ComponentManagerOnlineProxy _proxy;
        private readonly ComponentManagerProjectStatusSynchronizer _synchronizer;

        public event EventHandler ComponentsAddedToLibraryEvent;

        public delegate void ComponentsLoadedHandler(object sender, IEnumerable<Guid> componentIds);

        public ComponentManagerOnlinePresenter(DomainLayer.Interfaces.IMacroContainer container,
            ISelectionHeaderView view, IMessageLog logger, ComponentManagerOnlineProxy proxy,
            ComponentManagerProjectStatusSynchronizer synchronizer) : base(container, view)
        {
            _synchronizer = synchronizer;
            _proxy = proxy;
            _logger = logger;
        }

        public void LoadOnlineComponentsInfo()
        {
            // Captured on the calling thread before StartNew, because inside the worker task
            // Current belongs to a pool thread; the proxy gets this context so its callbacks can
            // run back on the caller's context.
            var context = SynchronizationContext.Current;
            Task.Factory.StartNew(() =>
            {
                // The two config requests run one after the other on the worker task; each error
                // callback ignores the exception and logs a fixed resource message.
                _proxy.GetLocalFileName(
                    Brand.Current.GetOnlineMacroesAddress(),
                    ConfigFileName,
                    LoadComponentsFromConfig<OnlineMacro>,
                    ex => AddError(Resources.MacroConfigLoadingError),
                    context);

                _proxy.GetLocalFileName(
                    Brand.Current.GetOnlineNetDevicesAddress(),
                    ConfigFileName,
                    LoadComponentsFromConfig<OnlineLibraryNetDevice>,
                    ex => AddError(Resources.DeviceConfigLoadingError),
                    context);
            });
        }

        /// <summary>
        /// Receives the local path of a downloaded config. A missing file, unreadable XML or an
        /// empty list all end in the same catch, which logs one error chosen by T.
        /// </summary>
        private void LoadComponentsFromConfig<T>(string configFileName)
            where T : ComponentManagerOnlineEntity
        {
            try
            {
                using (var fs = new FileStream(configFileName, FileMode.Open))
                {
                    var components = DeserializeListOnlineEntities<T>(fs).ToArray();
                    if (!components.Any())
                    {
                        // An empty list is treated like a broken config, so it reaches the same
                        // catch and message as a file that cannot be parsed.
                        throw new SerializationException();
                    }

                    AddComponents(components);
                }
            }
            catch (Exception)
            {
                // An OnlineMacro list gets the macro message; any other T gets the device message.
                AddError(typeof(T) == typeof(OnlineMacro) ? Resources.MacroConfigError : Resources.DeviceConfigError);
            }
        }

        private void AddComponents(IEnumerable<ComponentManagerOnlineEntity> components)
        {
            // Materialized once so that the loop and AddRange work on the same instances. Every
            // entity is prepared (group tag, selection subscription, installed state, status
            // observation) before the whole batch is added, and categories change is fired once
            // per batch.
            var items = components.ToList();
            foreach (var c in items)
            {
                c.Tags.Add(c.GroupName);
                SelectionManager.SubscribeToSelectionEvent(c);
                SetProjectState(c);
                _synchronizer.ObserveStatus(c);
            }

            ManagerComponents.AddRange(items, false);
            FireCategoriesChanging();
        }

        /// <summary>
        /// An entity counts as present when it is an OnlineMacro whose UniqueId is a key of the
        /// container's macro list, or an OnlineLibraryNetDevice whose UniqueId is a key of the net
        /// device container. Because &amp;&amp; binds tighter than ||, each type check pairs only
        /// with its own lookup. For example, an OnlineMacro whose id is only in the device
        /// container gives false, and so does any other subtype.
        /// </summary>
        private void SetProjectState<T>(T descriptor)
            where T : ComponentManagerOnlineEntity
        {
            bool? isEquaual = descriptor is OnlineMacro && MacroContainer.ListMacroes.Keys.Contains(descriptor.UniqueId)
                                          || descriptor is OnlineLibraryNetDevice &&
                                          MacroContainer.GetNetDevicesContainer().ContainsKey(descriptor.UniqueId);

            SetInstalledState(descriptor, isEquaual);
        }

        private static IEnumerable<T> DeserializeListOnlineEntities<T>(System.IO.Stream stream)
            where T : ComponentManagerOnlineEntity
        {
            // XmlSerializer throws on malformed XML, and the caller catches that exception.
            var xmlSerializer = new XmlSerializer(typeof(List<T>));
            return xmlSerializer.Deserialize(stream) as IList<T>;
        }

        public async Task LoadSelectedComponents(LoadDestination destination)
        {
            // Order matters: the log is cleared and installing is blocked first. A first pass
            // deselects the selected items already loaded for this destination and reports them as
            // successes, and a second pass collects whatever is still selected.
            _logger.ClearMessages();

            IsReadyToInstalling = false;
            try
            {
                ManagerComponents.GetOriginalItems().Where(c => c.IsSelected && IsLoaded(c, destination)).ToList()
                                 .ForEach(i =>
                                 {
                                     i.IsSelected = false;
                                     AddSuccess(string.Format(Resources.ComponentSuccesfullyLoaded, i.Name));
                                 });

                var componentsForLoad =
                    ManagerComponents.GetOriginalItems().Where(c => c.IsSelected).ToList();
                if (!componentsForLoad.Any())
                {
                    // The early return still passes through finally, so IsReadyToInstalling is
                    // restored even when nothing is left to load.
                    return;
                }

                foreach (var notInstalledComponent in componentsForLoad)
                {
                    // The state for this destination is reset to null, neither installed nor
                    // failed, until a loader sets it.
                    SetInstalledState(notInstalledComponent, null, destination);
                }

                if (destination == LoadDestination.ToProject)
                {
                    await LoadSelectedComponentsToProject(componentsForLoad);
                }
                else
                {
#pragma warning disable S4462 // Calls to "async" methods should not be blocking
                    // The library event is raised only when at least one file actually reached the
                    // library folder.
                    if (await LoadSelectedComponentsToLibrary(componentsForLoad) > 0)
#pragma warning restore S4462 // Calls to "async" methods should not be blocking
                    {
                        ComponentsAddedToLibraryEvent?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            finally
            {
                IsReadyToInstalling = true;
            }
        }

        /// <summary>
        /// The states are nullable, so they are compared with true; a null state counts as not
        /// loaded, and the item is loaded again.
        /// </summary>
        private bool IsLoaded(ComponentManagerOnlineEntity component, LoadDestination destination)
        {
            return destination == LoadDestination.ToProject && component.InProjectState == true ||
                   destination == LoadDestination.ToLibrary && component.InLibraryState == true;
        }

        /// <summary>
        /// Macros and devices live at different base addresses, so each group gets its own loader.
        /// The macro group is loaded first, then the device group.
        /// </summary>
        private async Task LoadSelectedComponentsToProject(List<ComponentManagerOnlineEntity> notInstalledComponents)
        {
            var loader = new LoaderOfUpdates(Brand.Current.GetOnlineMacroesAddress());
            await LoadMacroesToProject(loader, notInstalledComponents.OfType<OnlineMacro>());

            loader = new LoaderOfUpdates(Brand.Current.GetOnlineNetDevicesAddress());
            await LoadDeviceToProject(loader, notInstalledComponents.OfType<OnlineLibraryNetDevice>());
        }

        /// <summary>
        /// Each macro file is handled on its own, and a failure marks only that entry and logs it
        /// without stopping the loop. NullReferenceException comes from LoadMacroToProject when a
        /// file holds no macros. WebException is reported as a missing file. AggregateException
        /// also logs the flattened base exception text.
        /// </summary>
        private async Task LoadMacroesToProject(LoaderOfUpdates loader,
            IEnumerable<OnlineMacro> notInstalledMacroes)
        {
            foreach (var notInstalledcomponent in notInstalledMacroes)
            {
                try
                {
                    var macros = (await TaskExtension
                                        .WithAggregatedExceptions(Task<IEnumerable<Macro>>
                                                                     .Factory.FromAsyncEnumerator(ae =>
                                                                             LoadMacroToProject(ae,
                                                                                notInstalledcomponent
                                                                                .FileName, loader))))
                        .ToList();
                    foreach (var macro in macros)
                    {
                        // One file can hold several macros, so every catalogue entry whose id
                        // matches a returned macro is marked as in the project, not only the
                        // selected entry.
                        var catalogueEntry = ManagerComponents.GetOriginalItems().FirstOrDefault(d => d.UniqueId == macro.UniqueId);
                        if (catalogueEntry != null)
                        {
                            catalogueEntry.InProjectState = true;
                        }

                        AddSuccess(string.Format(Resources.MacroLoadedToProject, macro.MetaData.Name));
                    }

                    // True when at least one macro came back, and this includes the case where all
                    // of them were already in the project.
                    notInstalledcomponent.InProjectState = macros.Any();
                    notInstalledcomponent.IsSelected = false;
                }
                catch (NullReferenceException)
                {
                    notInstalledcomponent.InProjectState = false;
                    AddError(string.Format(Resources.MacroLoadFail, notInstalledcomponent.Name));
                }
                catch (WebException)
                {
                    notInstalledcomponent.InProjectState = false;
                    AddError(string.Format(Resources.ComponentMissingFileError, notInstalledcomponent.Name));
                }
                catch (AggregateException ex)
                {
                    notInstalledcomponent.InProjectState = false;
                    AddError(string.Format(Resources.MacroLoadFail, notInstalledcomponent.Name));
                    AddError(ex.Flatten().GetBaseException().ToString());
                }
                catch (Exception)
                {
                    notInstalledcomponent.InProjectState = false;
                    AddError(string.Format(Resources.MacroLoadFail, notInstalledcomponent.Name));
                }
            }
        }

        /// <summary>
        /// An AsyncEnumerator iterator: each yield hands control back until the pending operation
        /// completes. ae.End() is the callback for BeginOpenFile, and DequeueAsyncResult then
        /// fetches its result. The file is copied into memory and its macros are extracted. Macros
        /// whose ids are already in the container are not imported again.
        /// </summary>
        private IEnumerator<int> LoadMacroToProject(Wintellect.Threading.AsyncProgModel.AsyncEnumerator<IEnumerable<Macro>> ae,
            string macroFileName, LoaderOfUpdates loader)
        {
            var projectLoader = MacroContainer.GetMacroesLoader();

            loader.BeginOpenFile(macroFileName, ae.End(), null);
            yield return 1;

            using (var stream = new MemoryStream())
            {
                yield return loader.EndOpenFile(ae.DequeueAsyncResult()).CopyToAsync(stream).WithAwaiter(ae);
                ae.GetTaskResult();

                var result = projectLoader.ExtractMacros(stream).ToList();
                if (result.Count == 0)
                {
                    // An empty extraction is signalled with this exception type, which the caller
                    // turns into the MacroLoadFail message.
                    throw new NullReferenceException();
                }

                var importResult = result.Where(m => !(MacroContainer.ListMacroes.ContainsKey(m.UniqueId))).ToList();
                // When every extracted macro already exists, the full extracted list is the
                // result, so the caller still reports each one and marks the entry as in the
                // project.
                if (importResult.Count == 0)
                {
                    ae.Result = result;
                    yield break;
                }

                // Otherwise the result is only what ImportMacros returns. For example, a file with
                // three macros, two of them already present, imports one macro, and the result
                // holds that import's output.
                yield return projectLoader.ImportMacros(importResult).WithAwaiter(ae);
                var newResults = ae.GetTaskResult<IEnumerable<Macro>>();

                ae.Result = newResults;
            }
        }

        /// <summary>
        /// Device files are downloaded into LocalNetDevicesPath. If no file exists afterwards,
        /// nothing is logged and the entry keeps the null state set earlier.
        /// </summary>
        private async Task LoadDeviceToProject(LoaderOfUpdates loader,
            IEnumerable<ComponentManagerOnlineEntity> notInstalledComponents)
        {
            foreach (var notInstalledcomponent in notInstalledComponents)
            {
                try
                {
                    var fileName = await TaskExtension
                                         .WithAggregatedExceptions(Task<string>
                                                                      .Factory.FromAsyncEnumerator(ae =>
                                                                              LoadFileToPath(ae,
                                                                                 notInstalledcomponent.FileName,
                                                                                 loader,
                                                                                 Brand.Current.LocalNetDevicesPath)));

                    if (File.Exists(fileName))
                    {
                        AddSuccess(string.Format(Resources.DeviceLoadedToProject, notInstalledcomponent.Name,
                            Brand.Current.LocalNetDevicesPath));
                        notInstalledcomponent.InProjectState = true;
                        notInstalledcomponent.IsSelected = false;
                        // Maps the device id to its local file in the container; SetProjectState
                        // later reads that container to decide whether a device is present.
                        MacroContainer.GetNetDevicesContainer()[notInstalledcomponent.UniqueId] = fileName;
                    }
                }
                catch (Exception)
                {
                    AddError(string.Format(Resources.ComponentMissingFileError, notInstalledcomponent.Name));
                    notInstalledcomponent.InProjectState = false;
                }
            }
        }

        /// <summary>
        /// Returns the number of files that reached the library across both loaders, macros first
        /// and then devices; the caller raises its event only when this is above zero.
        /// </summary>
        private async Task<int> LoadSelectedComponentsToLibrary(List<ComponentManagerOnlineEntity> notInstalledComponents)
        {
            var destinationPath = GetDestinationPath(LoadDestination.ToLibrary);
            foreach (var notInstalledComponent in notInstalledComponents)
            {
                SetInstalledState(notInstalledComponent, null, LoadDestination.ToLibrary);
            }

            var loader = new LoaderOfUpdates(Brand.Current.GetOnlineMacroesAddress());
            var loadResult =
                await LoadComponents(loader, notInstalledComponents.OfType<OnlineMacro>(), destinationPath);

            loader = new LoaderOfUpdates(Brand.Current.GetOnlineNetDevicesAddress());
            loadResult += await LoadComponents(loader, notInstalledComponents.OfType<OnlineLibraryNetDevice>(),
                              destinationPath);
            return loadResult;
        }

        /// <summary>
        /// A component is counted only when its file exists after the download. A failure logs a
        /// missing-file error and sets the library state to false. Success clears the selection but
        /// leaves the library state as it was.
        /// </summary>
        private async Task<int> LoadComponents(LoaderOfUpdates loader,
            IEnumerable<ComponentManagerOnlineEntity> notInstalledComponents,
            string destinationPath)
        {
            var result = 0;
            foreach (var notInstalledcomponent in notInstalledComponents)
            {
                try
                {
                    var fileName = await TaskExtensions.WithAggregatedExceptions
                                                      (Task<string>.Factory.FromAsyncEnumerator(ae =>
                                                             LoadFileToPath(ae, notInstalledcomponent.FileName,
                                                                loader, destinationPath)));
                    if (File.Exists(fileName))
                    {
                        AddSuccess(
                            string.Format(Resources.ComponentLoadedToLibrary, notInstalledcomponent.Name));
                        notInstalledcomponent.IsSelected = false;
                        ++result;
                    }
                }
                catch (Exception)
                {
                    AddError(string.Format(Resources.ComponentMissingFileError, notInstalledcomponent.Name));
                    SetInstalledState(notInstalledcomponent, false, LoadDestination.ToLibrary);
                }
            }

            return result;
        }

        /// <summary>
        /// Downloads one remote file into destination and stores the local path in ae.Result. The
        /// streams are declared outside try so that finally can dispose both, including the remote
        /// stream opened before the path check and any stream left open when the copy fails.
        /// </summary>
        private IEnumerator<int> LoadFileToPath(Wintellect.Threading.AsyncProgModel.AsyncEnumerator<string> ae,
            string componentFileName, LoaderOfUpdates loader, string destination)
        {
            loader.BeginOpenFile(componentFileName, ae.End(), null);
            yield return 1;

            Stream stream = null;
            Stream localFile = null;
            string result;

            try
            {
                result = Path.Combine(destination, componentFileName);
                result = IndexFileNameIfNeeded(result);

                stream = loader.EndOpenFile(ae.DequeueAsyncResult());

                // The check runs on the final name after indexing. A name containing ".." or a
                // rooted path can resolve outside destination; Path.Combine returns a rooted
                // second argument unchanged. For example, destination C:\Lib with name ..\x.xml
                // resolves to C:\x.xml, the check fails, and the exception surfaces to the caller
                // as a missing-file error.
                if (!IsInsideFolder(result, destination))
                {
                    throw new UnauthorizedAccessException(componentFileName);
                }

                var directoryName = Path.GetDirectoryName(result);
                // The file name may contain subfolders, so the whole directory chain is created
                // before File.Create.
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                localFile = File.Create(result);
                yield return stream.CopyToAsync(localFile).WithAwaiter(ae);
                ae.GetTaskResult();
            }
            finally
            {
                localFile?.Dispose();
                stream?.Dispose();
            }

            ae.Result = result;
        }

        /// <summary>
        /// Ensures exactly one trailing separator so that a sibling folder does not pass as a
        /// prefix: C:\Lib2\a.xml does not start with C:\Lib\. An empty folder means the current
        /// directory. The comparison ignores case, like Windows paths.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                               .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                           + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// ToProject gives the local net devices path; any other value gives the library address.
        /// </summary>
        private static string GetDestinationPath(LoadDestination destination)
        {
            return destination == LoadDestination.ToProject
                ? Brand.Current.LocalNetDevicesPath
                : Brand.Current.LibraryComponentAdress;
        }

        /// <summary>
        /// Without a context the message is logged at once on the current thread; with a context it
        /// is posted to run later on that context.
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

        /// <summary>
        /// An async void handler, so every failure is caught inside it. Rows that are not online
        /// entities clear the metadata view. Net devices read from the device address, and every
        /// other type reads from the macro address.
        /// </summary>
        public async void OnSelectedComponentChanged(object currentRowDataBoundItem)
        {
            if (!(currentRowDataBoundItem is ComponentManagerOnlineEntity onlineComponent))
            {
                FireMetaDataSelectionChanged(null);
                return;
            }

            try
            {
                var path = onlineComponent.Type == ComponentTypesEnum.NetDevice
                               ? Brand.Current.GetOnlineNetDevicesAddress()
                               : Brand.Current.GetOnlineMacroesAddress();

                var metaData = await TaskExtensions.WithAggregatedExceptions(
                                   Task<IViewableMetaData>.Factory.FromAsyncEnumerator(ae =>
                                           LoadMetaData(ae, onlineComponent.FileMetaData, path)));
                // With no description file, the metadata is shown alone. Otherwise the proxy
                // fetches the description and fires with both, and if that fetch fails the
                // metadata is still shown alone.
                if (string.IsNullOrEmpty(onlineComponent.FileDescription))
                {
                    FireMetaDataSelectionChanged(metaData);
                }
                else
                {
                    _proxy.GetLocalFileName(path, onlineComponent.FileDescription,
                        s => FireMetaDataSelectionChanged(metaData, s),
                        exception => FireMetaDataSelectionChanged(metaData),
                        SynchronizationContext.Current);
                }
            }
            catch (Exception)
            {
                // On failure the log is cleared so that only this component's error is visible,
                // and the metadata view is emptied.
                _logger.ClearMessages();
                AddError(string.Format(Resources.ComponentMetaDataMissingFileError, onlineComponent.Name));
                FireMetaDataSelectionChanged(null);
            }
        }

        /// <summary>
        /// Creates a fresh loader for the given address, buffers the remote metadata file in memory
        /// and parses it. The remote stream is disposed in finally whether the copy or the parse
        /// succeeds or fails.
        /// </summary>
        private IEnumerator<int> LoadMetaData(Wintellect.Threading.AsyncProgModel.AsyncEnumerator<IViewableMetaData> ae,
                                              string metaDataFileName, string path)
        {
            var loader = new LoaderOfUpdates(path);
            loader.BeginOpenFile(metaDataFileName, ae.End(), null);
            yield return 1;

            Stream stream = null;

            try
            {
                stream = loader.EndOpenFile(ae.DequeueAsyncResult());
                using (var resultStream = new MemoryStream())
                {
                    yield return stream.CopyToAsync(resultStream).WithAwaiter(ae);
                    ae.GetTaskResult();
                    // Parsing reads resultStream from the start once the copy completes.
                    resultStream.Position = 0;
                    var metaData = ComponentMetaDataBase.LoadFromStream(resultStream);
                    ae.Result = metaData;
                }
            }
            finally
            {
                stream?.Dispose();
            }
        }
    }
}
