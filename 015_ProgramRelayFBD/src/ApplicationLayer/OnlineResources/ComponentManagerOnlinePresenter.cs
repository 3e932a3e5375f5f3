/*
 * Fetches the online catalogs of macros and network devices, shows them as selectable components,
 * and downloads the selected ones into either the project or the component library.
 * LoadOnlineComponentsInfo has the proxy get each catalog's config file as a local file.
 * LoadComponentsFromConfig then deserializes it and registers every entry in ManagerComponents.
 * LoadSelectedComponents splits the selection into items already present at the destination and
 * items still to fetch, and routes the latter to the project or library path. Downloads run as
 * Wintellect AsyncEnumerator iterators wrapped in tasks, and every outcome is reported to the
 * shared IMessageLog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.General.OnlineDescriptions;
using Jalmenex.Updater;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.Macroes;
using Jalmenex.Compiling;
using ProgramRelayFBD.Properties;
using Wintellect.Threading.AsyncProgModel;
using ProgramRelayFBD.ApplicationLayer.Importing;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
   public class ComponentManagerOnlinePresenter : ComponentManagerBasePresenter<ComponentManagerOnlineEntity>
   {
      /// <summary>
      /// Name of the catalog file requested from both the macro address and the network device
      /// address.
      /// </summary>
      private const string ConfigFileName = "config.xml";
      public delegate void ComponentsLoadedHandler(object sender, IEnumerable<Guid> componentIds);
      /// <summary>
      /// Raised only after a library load in which at least one downloaded file ended up on disk.
      /// </summary>
      public event EventHandler ComponentsAddedToLibraryEvent;

      private readonly IMessageLog _logger;
      private readonly ComponentManagerOnlineProxy _proxy;
      private readonly ImportComponentToProjectService _importComponentToProject;
      private readonly ComponentManagerProjectStatusSynchronizer _synchronizer;

      public ComponentManagerOnlinePresenter(ImportComponentToProjectService importComponentToProject, ISelectionHeaderView view,
         IMessageLog logger, ComponentManagerOnlineProxy proxy, ComponentManagerProjectStatusSynchronizer synchronizer)
         : base(view)
      {
         _importComponentToProject = importComponentToProject;
         _synchronizer = synchronizer;
         _proxy = proxy;
         _logger = logger;
      }

      public void LoadOnlineComponentsInfo()
      {
         // Captured before the task starts, because inside the pool thread Current is a different
         // context; it is handed to the proxy alongside the callbacks.
         var context = SynchronizationContext.Current;
         Task.Factory.StartNew(() =>
         {
            // Macro catalog is requested before the device catalog, and each has its own error
            // message if the proxy reports a failure.
            _proxy.GetLocalFileName(Brand.Current.GetOnlineMacroesAddress(),
               ConfigFileName, LoadComponentsFromConfig<OnlineMacro>,
               ex => AddError(Resources.MacroConfigLoadingError), context);
            _proxy.GetLocalFileName(Brand.Current.GetOnlineNetDevicesAddress(),
               ConfigFileName, LoadComponentsFromConfig<OnlineLibraryNetDevice>,
               ex => AddError(Resources.DeviceConfigLoadingError), context);
         });

      }

      /// <summary>
      /// Opens the downloaded catalog and deserializes a list of T. An empty list is turned into a
      /// SerializationException, and a null result fails at ToArray, so both end in the catch with
      /// the same message as a malformed file.
      /// </summary>
      private void LoadComponentsFromConfig<T>(string configFileName) where T : ComponentManagerOnlineEntity
      {
         try
         {
            using (var stream = new FileStream(configFileName, FileMode.Open))
            {
               var components = DeserializeListOnlineEntities<T>(stream).ToArray();
               if (!components.Any())
                  throw new SerializationException();
               AddComponents(components);
            }
         }
         catch (Exception)
         {
            // The message is chosen by T: OnlineMacro gets the macro message, and any other type
            // gets the device message.
            AddError(typeof(T) == typeof(OnlineMacro) ? Resources.MacroConfigError : Resources.DeviceConfigError);
         }
      }

      private void AddComponents(IEnumerable<ComponentManagerOnlineEntity> components)
      {
         // Materialized once so that the loop and AddRange work on the same instances.
         var descriptions = components.ToList();
         foreach (var c in descriptions)
         {
            // Puts the component's group name among its tags.
            c.Tags.Add(c.GroupName);
            SelectionManager.SubscribeToSelectionEvent(c);
            // InProjectState starts from whether the import service already holds this resource.
            SetProjectState(c);
            _synchronizer.ObserveStatus(c);
         }
         ManagerComponents.AddRange(descriptions, false);
         // Fired once per catalog after the whole batch is added, not once per component.
         FireCategoriesChanging();
      }

      private void SetProjectState<T>(T descriptor) where T : ComponentManagerOnlineEntity
      {
         SetInstalledState(descriptor, _importComponentToProject.ContainsResource(descriptor),
            LoadDestination.ToProject);
      }

      /// <summary>
      /// Uses `as`, so a deserialized object that is not an IList&lt;T&gt; yields null rather than
      /// throwing here.
      /// </summary>
      private static IEnumerable<T> DeserializeListOnlineEntities<T>(Stream stream)
         where T : ComponentManagerOnlineEntity
      {
         var serializer = new XmlSerializer(typeof(List<T>));
         return serializer.Deserialize(stream) as IList<T>;
      }

      /// <summary>
      /// Clears the log and blocks further installs; the finally restores IsReadyToInstalling on
      /// normal completion, on the early return and on an exception.
      /// </summary>
      public async Task LoadSelectedComponents(LoadDestination destination)
      {
         _logger.ClearMessages();
         IsReadyToInstalling = false;
         try
         {
            // Selected items already present at the destination are only deselected and reported
            // as loaded, with no new download. The second query below therefore sees only the
            // remaining selected items.
            var loadedMarcoes = ManagerComponents.GetOriginalItems().Where(c => c.IsSelected && IsLoaded(c, destination));
            foreach (var component in loadedMarcoes)
            {
               component.IsSelected = false;
               AddSuccess(string.Format(Resources.ComponentSuccesfullyLoaded, component.Name));
            }

            var notInstalledComponents =
               ManagerComponents.GetOriginalItems().Where(c => c.IsSelected).ToList();
            if (notInstalledComponents.Count == 0)
               return;
            foreach (var component in notInstalledComponents)
            {
               // Resets the destination state to null (unknown) before any download starts;
               // analytics are sent for macros only.
               SetInstalledState(component, null, destination);
               if (component is OnlineMacro)
                  AnalyticsFacade.Instance.SendEvent("MacroDownload", component.Name);
            }
            if (destination == LoadDestination.ToProject)
            {
               await LoadSelectedComponentsToProject(notInstalledComponents);
            }
            else
            {
               var countComponents = await LoadSelectedComponentsToLibrary(notInstalledComponents);
               if (countComponents > 0)
                  ComponentsAddedToLibraryEvent?.Invoke(this, EventArgs.Empty);
            }
         }
         finally
         {
            IsReadyToInstalling = true;
         }
      }

      private bool IsLoaded(ComponentManagerOnlineEntity component, LoadDestination destination)
      {
         // The states are nullable, so both null and false count as not loaded.
         if ((destination == LoadDestination.ToProject && component.InProjectState == true))
            return true;
         if (destination == LoadDestination.ToLibrary && component.InLibraryState == true)
            return true;
         return false;
      }

      private async Task LoadSelectedComponentsToProject(List<ComponentManagerOnlineEntity> notInstalledComponents)
      {
         // Macros are imported first, then devices are downloaded from the device address; the two
         // steps run one after the other, not in parallel.
         await LoadMacroesToProject(notInstalledComponents.OfType<OnlineMacro>()).WithAggregatedExceptions();
         var loader = new LoaderOfUpdates(Brand.Current.GetOnlineNetDevicesAddress());
         var deviceDescriptions = notInstalledComponents.OfType<OnlineLibraryNetDevice>();
         await LoadDeviceToProject(loader, deviceDescriptions).WithAggregatedExceptions();
      }

      private async Task LoadMacroesToProject(IEnumerable<OnlineMacro> notInstalledMacroes)
      {
         // Each macro is handled in its own try, so one failure does not stop the rest.
         foreach (var notInstalledcomponent in notInstalledMacroes)
         {
            try
            {
               // One online entry can import several macros; every listed item with a matching
               // UniqueId is marked as in the project. For example, two returned macros give two
               // success messages and set this entry's state to true.
               var macroes =
                  (await _importComponentToProject.ImportMacroFromOnlineLibrary(notInstalledcomponent.FileName).WithAggregatedExceptions())
                  .ToList();
               foreach (var macro in macroes)
               {
                  var updatedComponent = ManagerComponents.GetOriginalItems().FirstOrDefault(c => c.UniqueId == macro.UniqueId);
                  if (updatedComponent != null)
                  {
                     updatedComponent.InProjectState = true;
                  }
                  AddSuccess(string.Format(Resources.MacroLoadedToProject, macro.MetaData.Name));
               }
               // An import that returns no macros leaves the state false without any error
               // message.
               notInstalledcomponent.InProjectState = macroes.Any();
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
      /// Devices go to LocalNetDevicesPath and are registered as device templates. If the download
      /// finishes without throwing but no file exists, nothing is logged, and the component stays
      /// selected with its null state.
      /// </summary>
      private async Task LoadDeviceToProject(LoaderOfUpdates loader, IEnumerable<ComponentManagerOnlineEntity> notInstalledComponents)
      {
         foreach (var notInstalledcomponent in notInstalledComponents)
         {
            try
            {
               var filename = await Task<string>.Factory.FromAsyncEnumerator<string>(ae => LoadFileToPath(ae,
                           notInstalledcomponent.FileName, loader, Brand.Current.LocalNetDevicesPath))
                  .WithAggregatedExceptions();
               if (File.Exists(filename))
               {
                  AddSuccess(string.Format(Resources.DeviceLoadedToProject, notInstalledcomponent.Name,
                     Brand.Current.LocalNetDevicesPath));
                  notInstalledcomponent.InProjectState = true;
                  notInstalledcomponent.IsSelected = false;
                  _importComponentToProject.AddDeviceTemplate(notInstalledcomponent.UniqueId, filename);
               }
            }
            catch (Exception)
            {
               AddError(string.Format(Resources.ComponentMissingFileError, notInstalledcomponent.Name));
               notInstalledcomponent.InProjectState = false;
            }
         }
      }

      private async Task<int> LoadSelectedComponentsToLibrary(List<ComponentManagerOnlineEntity> notInstalledComponents)
      {
         // Example: two macros saved and one device failing gives a result of 2, which is enough
         // to raise ComponentsAddedToLibraryEvent.
         var counter = 0;
         var destination = LoadDestination.ToLibrary;
         // For the library destination this resolves to LibraryComponentAdress.
         var destinationPath = GetDestinationPath(destination);
         foreach (var notInstalledcomponent in notInstalledComponents)
         {
            SetInstalledState(notInstalledcomponent, null, destination);
         }
         var loader = new LoaderOfUpdates(Brand.Current.GetOnlineMacroesAddress());
         var macroses = notInstalledComponents.OfType<OnlineMacro>();
         counter += await LoadComponents(loader, macroses, destinationPath);

         loader = new LoaderOfUpdates(Brand.Current.GetOnlineNetDevicesAddress());
         var deviceDescriptions = notInstalledComponents.OfType<OnlineLibraryNetDevice>();
         counter += await LoadComponents(loader, deviceDescriptions, destinationPath);
         return counter;
      }

      /// <summary>
      /// Counts only files that exist after download. A failure logs a missing-file error and
      /// leaves the component selected. InLibraryState is not changed here.
      /// </summary>
      private async Task<int> LoadComponents(LoaderOfUpdates loader, IEnumerable<ComponentManagerOnlineEntity> notInstalledComponents,
         string destinationPath)
      {
         var counter = 0;
         foreach (var notInstalledcomponent in notInstalledComponents)
         {
            try
            {
               var filename = await Task<string>.Factory.FromAsyncEnumerator<string>(ae => LoadFileToPath(ae,
                     notInstalledcomponent.FileName, loader, destinationPath))
                  .WithAggregatedExceptions();
               if (File.Exists(filename))
               {
                  AddSuccess(string.Format(Resources.ComponentLoadedToLibrary, notInstalledcomponent.Name));
                  notInstalledcomponent.IsSelected = false;
                  counter++;
               }
            }
            catch (Exception)
            {
               AddError(string.Format(Resources.ComponentMissingFileError, notInstalledcomponent.Name));
            }
         }
         return counter;
      }

      private static string GetDestinationPath(LoadDestination destination)
      {
         var destinationPath = destination == LoadDestination.ToProject
            ? Brand.Current.LocalNetDevicesPath
            : Brand.Current.LibraryComponentAdress;
         return destinationPath;
      }

      /// <summary>
      /// AsyncEnumerator iterator: each yield return 1 suspends until one pending asynchronous
      /// operation completes, here the remote file open and then the copy.
      /// </summary>
      private IEnumerator<int> LoadFileToPath(AsyncEnumerator<string> ae, string componentFileName, LoaderOfUpdates loader, string destination)
      {
         loader.BeginOpenFile(componentFileName, ae.End(), null);
         yield return 1;
         // The remote name may contain subfolders or "..", so the combined path is checked to stay
         // inside the destination. An escaping name throws InvalidDataException, which the callers
         // report as a missing file.
         var filename = Path.Combine(destination, componentFileName);
         if (!IsInsideFolder(destination, filename))
            throw new InvalidDataException(componentFileName);
         filename = IndexFileNameIfNeeded(filename);
         using (var stream = loader.EndOpenFile(ae.DequeueAsyncResult()))
         {
            var directoryName = Path.GetDirectoryName(filename);
            // Creates any subfolder implied by the component file name before the output file is
            // created.
            if (!Directory.Exists(directoryName))
               Directory.CreateDirectory(directoryName);
            using (var outStream = File.Create(filename))
            {
               yield return stream.CopyToAsync(outStream).WithAwaiter(ae);
               // Rethrows any exception from the copy task, so a failed copy never reaches the
               // line that sets Result.
               ae.GetTaskResult();
            }
         }
         // The result is the final, possibly renamed path, which the callers test with
         // File.Exists.
         ae.Result = filename;
      }

      private static bool IsInsideFolder(string folder, string path)
      {
         // An empty folder means the current directory. A trailing separator is forced so that
         // "C:\lib" does not accept "C:\library\x"; the comparison ignores case.
         var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
         var fullPath = Path.GetFullPath(path);
         return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
      }

      /// <summary>
      /// With no context the message is logged on the calling thread; with a context it is posted
      /// to that context.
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
      /// Async void handler, so every failure is caught inside it; anything that is not an online
      /// component clears the preview with nulls.
      /// </summary>
      public async void OnSelectedComponentChanged(object currentRowDataBoundItem)
      {
         if (!(currentRowDataBoundItem is ComponentManagerOnlineEntity onlineComponent))
         {
            FireMetaDataSelectionChanged(null, null);
            return;
         }
         try
         {
            // The metadata and description files are read from the same catalog address that the
            // component came from.
            var path = onlineComponent.Type == ComponentTypesEnum.NetDevice
                  ? Brand.Current.GetOnlineNetDevicesAddress()
                  : Brand.Current.GetOnlineMacroesAddress();
            var metaData = await Task<IViewableMetaData>.Factory.FromAsyncEnumerator<IViewableMetaData>(ae =>
                  LoadMetaData(ae, onlineComponent.FileMetaData, path)).WithAggregatedExceptions();
            // Without a description file, only the metadata is shown. Otherwise the proxy fetches
            // the description, and its local path is passed on, or null if the fetch fails.
            if (string.IsNullOrEmpty(onlineComponent.FileDescription))
            {
               FireMetaDataSelectionChanged(metaData, null);
               return;
            }
            _proxy.GetLocalFileName(path, onlineComponent.FileDescription,
                  s => FireMetaDataSelectionChanged(metaData, s), ex => FireMetaDataSelectionChanged(metaData, null),
                  SynchronizationContext.Current);
         }
         catch (Exception)
         {
            // Earlier messages are cleared so only this metadata error remains visible.
            _logger.ClearMessages();
            AddError(string.Format(Resources.ComponentMetaDataMissingFileError, onlineComponent.Name));
            FireMetaDataSelectionChanged(null, null);
         }
      }

      /// <summary>
      /// Downloads the whole metadata file into memory and parses it from there.
      /// </summary>
      private IEnumerator<int> LoadMetaData(AsyncEnumerator<IViewableMetaData> ae, string metaDataFileName, string path)
      {
         var loader = new LoaderOfUpdates(path);
         loader.BeginOpenFile(metaDataFileName, ae.End(), null);
         yield return 1;
         using (var stream = loader.EndOpenFile(ae.DequeueAsyncResult()))
         using (var outStream = new MemoryStream())
         {
            yield return stream.CopyToAsync(outStream).WithAwaiter(ae);
            ae.GetTaskResult();
            // CopyToAsync leaves the memory stream at its end, so it is rewound before parsing.
            outStream.Position = 0;
            ae.Result = ComponentMetaDataBase.LoadFromStream(outStream);
         }
      }
   }
}
