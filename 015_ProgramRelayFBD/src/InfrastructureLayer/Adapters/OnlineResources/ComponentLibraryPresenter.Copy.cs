/*
 * Keeps the local component library behind a selection view. It reads component metadata from
 * files and indexes each loaded component's file path by its kind and identity. Install, import,
 * export, removal and reformatting are handed to injected services, which receive this presenter
 * as an argument. The path dictionaries and ManagerComponents change together: loading adds to
 * both through AddComponentToDictionary and InitializeComponent, and RemoveComponent takes from
 * both. Paths of old-format files build up across initialization and imports and are cleared only
 * after ReformatOldComponents runs. Progress and messages go to the hiding output log presenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

using DomainTemplates;

using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.ComponentsConstructing.OnlineResources;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.PresentationLayer.HideResultLogger;

using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;

using DeviceMetaData = Jalmenex.DeviceTemplates.DomainLayer.DeviceMetaData;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class ComponentLibraryPresenter : ComponentManagerBasePresenter<ComponentMetaDataBase>, IComponentLocalLibraryPresenter
    {
        /// <summary>
        /// Raised after initialization or import whenever the pending lists of old-format macro or
        /// device files are not empty.
        /// </summary>
        public event EventHandler OldComponentFoundEvent;

        private readonly HidingOuputLogPresenter _outputLogPresenter;
        private readonly IComponentsStatusSynchronizer _synchronizer;
        /// <summary>
        /// Paths of old-format macro files waiting to be reformatted; they build up across calls
        /// until ReformatOldComponents clears them.
        /// </summary>
        private readonly List<string> _oldMacroFiles;
        private readonly List<string> _oldDeviceFiles;
        private readonly IReadFromFileService _readFromFileService;
        private readonly IMetaDataReader _metaDataReadersChain;
        private readonly ImportFromLocalLibraryToProjectService _importComponentsToProject;
        private readonly IInitializeLocalLibraryService _initializeLocalLibraryService;
        private readonly IImportComponentsToLocalLibraryService _importComponentsToLocalLibrary;
        private readonly IExportComponentsFromLocalLibraryService _exportComponentsFromLocalLibrary;
        private readonly ISpecification<ComponentMetaDataBase> _componentExistsSpecification;
        private readonly RemoveComponentsService _removeComponentsService;
        private readonly DeviceDescription _projectDeviceDescription;
        /// <summary>
        /// Outer key is the macro UniqueId and inner key its ModificationId, so several
        /// modifications of one macro can each keep their own file.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Guid, string>> _macroFiles = new Dictionary<Guid, Dictionary<Guid, string>>();
        private readonly Dictionary<Guid, string> _deviceFiles = new Dictionary<Guid, string>();
        /// <summary>
        /// Function blocks and functions share this one map, keyed by ModificationLabel.
        /// </summary>
        private readonly Dictionary<Guid, string> _stComponentFiles = new Dictionary<Guid, string>();
        /// <summary>
        /// Only holds entries registered with a non-empty minimum version; components loaded
        /// through LoadComponent never add one.
        /// </summary>
        private readonly Dictionary<ComponentUniquenessAttribute, string> _minRequiredVersions = new Dictionary<ComponentUniquenessAttribute, string>();

        public ComponentLibraryPresenter(ISelectionHeaderView view, HidingOuputLogPresenter logger, IComponentsStatusSynchronizer synchronizer,
            IReadFromFileService readFromFileService,
            IMetaDataReader metaDataReadersChain,
            ImportFromLocalLibraryToProjectService importComponentsToProject,
            IInitializeLocalLibraryService initializeLocalLibraryService,
            IImportComponentsToLocalLibraryService importComponentsToLocalLibrary,
            IExportComponentsFromLocalLibraryService exportComponentsFromLocalLibrary,
            ISpecification<ComponentMetaDataBase> componentExistsSpecification,
            RemoveComponentsService removeComponentsService,
            DeviceDescription projectDeviceDescription) : base(view)
        {
            _synchronizer = synchronizer;
            // A null file reader fails here at construction instead of on the first component
            // load.
            _readFromFileService = readFromFileService ?? throw new ArgumentNullException(nameof(readFromFileService));
            _outputLogPresenter = logger;
            _oldMacroFiles = new List<string>();
            _oldDeviceFiles = new List<string>();
            _metaDataReadersChain = metaDataReadersChain;
            _importComponentsToProject = importComponentsToProject;
            _initializeLocalLibraryService = initializeLocalLibraryService;
            _importComponentsToLocalLibrary = importComponentsToLocalLibrary;
            _exportComponentsFromLocalLibrary = exportComponentsFromLocalLibrary;
            _componentExistsSpecification = componentExistsSpecification;
            _removeComponentsService = removeComponentsService;
            _projectDeviceDescription = projectDeviceDescription;
        }

        public async Task InitializeLocalLibrary()
        {
            // The service gets this presenter to work with, and the old-format file lists it
            // returns are queued for reformatting.
            var filesData = await _initializeLocalLibraryService.Initialize(this);
            FireOldComponentsFoundEvent(filesData.OldMacroFiles, filesData.OldDeviceFiles);
        }

        private void FireOldComponentsFoundEvent(IEnumerable<string> oldMacroFiles, IEnumerable<string> oldDeviceFiles)
        {
            // Appends rather than replaces, so the event also fires when this call found nothing
            // new but earlier entries are still pending.
            _oldMacroFiles.AddRange(oldMacroFiles);
            _oldDeviceFiles.AddRange(oldDeviceFiles);

            if (_oldMacroFiles.Any() || _oldDeviceFiles.Any())
            {
                OldComponentFoundEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public async Task ReformatOldComponents(ICommandAsyncProcessor<ReformatBinaryFormatComponentsCommand> processor, CancellationToken token)
        {
            // Shows progress at zero before the command runs; this method does not hide it
            // afterwards.
            SetProgressValue(0, ProgramRelayFBD.Properties.Resources.ReformatLibraryComponents);
            try
            {
                // The command is built from the pending lists themselves, and they are cleared
                // only after the awaited handler returns.
                var command = new ReformatBinaryFormatComponentsCommand(_oldMacroFiles, _oldDeviceFiles);
                await processor.Handle(command, token);
            }
            catch (OperationCanceledException)
            { }

            // Reached after success or cancellation, so cancelled files are dropped from the
            // pending lists; any other exception leaves the lists intact for another attempt.
            _oldMacroFiles.Clear();
            _oldDeviceFiles.Clear();
        }

        public Task LoadMacroComponent(string componentFile)
        {
            return LoadComponent(componentFile, ComponentTypesEnum.Macro);
        }

        public Task LoadDeviceTemplateComponent(string componentFile)
        {
            return LoadComponent(componentFile, ComponentTypesEnum.DeviceTemplate);
        }

        private async Task LoadComponent(string componentFile, ComponentTypesEnum componentType)
        {
            // The file is opened by the read service, and the stream goes to the reader chain
            // together with the expected component type.
            var metaData = await _readFromFileService.ReadAsync<ComponentMetaDataBase>(componentFile, (stream) => _metaDataReadersChain.ReadFromZipStreamAsync(stream, componentType));

            // Stops a second load of the same identity, because the Dictionary.Add calls in
            // AddComponentToDictionary would throw on a duplicate key.
            if (IsComponentLoaded(metaData))
                return;

            AddComponentToLibrary(metaData, componentFile);
        }

        private void AddComponentToLibrary(ComponentMetaDataBase metaData, string componentFile)
        {
            // Registers with an empty minimum version, so nothing is stored in
            // _minRequiredVersions for this component.
            AddComponentToDictionary(metaData, string.Empty, componentFile);

            // Each component is tagged with its group name, or with the missing-group resource
            // text when GroupName is null or empty.
            metaData.Tags.Add(string.IsNullOrEmpty(metaData.GroupName) ? ProgramRelayFBD.Properties.Resources.ComponentGroupMissing : metaData.GroupName);
            // In-project status is worked out once, at load time, from the existence
            // specification.
            SetProjectStatus(metaData, _componentExistsSpecification.IsSatisfied(metaData));
            InitializeComponent(metaData);
        }

        private bool IsComponentLoaded(ComponentMetaDataBase componentMetaData)
        {
            // A macro counts as loaded only when both its UniqueId and its ModificationId are
            // known; any type not listed gives false.
            return componentMetaData switch
            {
                DeviceMetaData device => _deviceFiles.ContainsKey(device.UniqueId),
                MacroMetaData macro => _macroFiles.ContainsKey(macro.UniqueId) && _macroFiles[macro.UniqueId].ContainsKey(macro.ModificationId),
                FunctionBlockMetaData fbMetaData => _stComponentFiles.ContainsKey(fbMetaData.ModificationLabel),
                FunctionMetaData fMetaData => _stComponentFiles.ContainsKey(fMetaData.ModificationLabel),
                _ => false,
            };
        }

        /// <summary>
        /// Uses Dictionary.Add, so registering an identity that is already present throws
        /// ArgumentException. For example, macro A with modifications m1 and m2 ends up as
        /// _macroFiles[A] = {m1: file1, m2: file2}, and a second m1 would throw.
        /// </summary>
        public void AddComponentToDictionary(ComponentMetaDataBase componentMetaData, string minRequiredVersion, string componentFile)
        {
            switch (componentMetaData)
            {
                case DeviceMetaData device:
                    _deviceFiles.Add(device.UniqueId, componentFile);
                    break;
                case MacroMetaData macro:
                    if (!_macroFiles.ContainsKey(macro.UniqueId))
                        _macroFiles.Add(macro.UniqueId, new Dictionary<Guid, string>());
                    _macroFiles[macro.UniqueId].Add(macro.ModificationId, componentFile);
                    break;
                case FunctionBlockMetaData fbMetaData:
                    _stComponentFiles.Add(fbMetaData.ModificationLabel, componentFile);
                    break;
                case FunctionMetaData fMetaData:
                    _stComponentFiles.Add(fMetaData.ModificationLabel, componentFile);
                    break;
            }

            // Adding a second version for the same UniquenessAttribute throws, just as a duplicate
            // file entry does.
            if (!string.IsNullOrEmpty(minRequiredVersion))
                _minRequiredVersions.Add(componentMetaData.UniquenessAttribute, minRequiredVersion);
        }

        /// <summary>
        /// Returns null when the identity has no file registered; an unsupported component data
        /// type throws InvalidOperationException.
        /// </summary>
        public string GetComponentFileName(LocalLibraryComponentData componentData)
        {
            return componentData switch
            {
                DeviceComponentData device => _deviceFiles.GetValueOrDefault(device.UniqueId),
                MacroComponentData macro => _macroFiles.TryGetValue(macro.UniqueId, out var modificationIdsFiles) ? modificationIdsFiles.GetValueOrDefault(macro.ModificationId) : null,
                StComponentData stComponent => _stComponentFiles.GetValueOrDefault(stComponent.ModificationLabel),
                _ => throw new InvalidOperationException(nameof(componentData)),
            };
        }

        /// <summary>
        /// Does the same lookups as GetComponentFileName, but an unsupported type gives false
        /// instead of throwing.
        /// </summary>
        public bool IsLocalFileExist(LocalLibraryComponentData componentData)
        {
            return componentData switch
            {
                DeviceComponentData device => _deviceFiles.ContainsKey(device.UniqueId),
                MacroComponentData macro => _macroFiles.ContainsKey(macro.UniqueId) && _macroFiles[macro.UniqueId].ContainsKey(macro.ModificationId),
                StComponentData stComponent => _stComponentFiles.ContainsKey(stComponent.ModificationLabel),
                _ => false,
            };
        }

        /// <summary>
        /// Subscribes the component to selection and status tracking before adding it to the list,
        /// and only then signals that categories may have changed.
        /// </summary>
        public void InitializeComponent(ComponentMetaDataBase component)
        {
            SelectionManager.SubscribeToSelectionEvent(component);
            _synchronizer.ObserveStatus(component);
            ManagerComponents.Add(component);
            FireCategoriesChanging();
        }

        public async Task LoadSelectedComponentsToProject()
        {
            // Blocks further installs while the import runs; the finally block restores the flag
            // even when the import throws.
            IsReadyToInstalling = false;
            try
            {
                // Passes the full original item set; the presenter and the project device
                // description go along with it.
                await _importComponentsToProject.Import(ManagerComponents.GetOriginalItems(), this, _projectDeviceDescription);
            }
            finally
            {
                IsReadyToInstalling = true;
            }
        }

        public void SetProjectStatus(ComponentMetaDataBase componentMetaData, bool state)
        {
            componentMetaData.InProjectState = state;
        }

        public void AddErrorToLog(string message)
        {
            _outputLogPresenter.AddError(message);
        }

        /// <summary>
        /// Each call makes the progress area visible again and sets its value and text.
        /// </summary>
        public void SetProgressValue(int value, string text)
        {
            _outputLogPresenter.ProgressVisible = true;
            _outputLogPresenter.ProgressValue = value;
            _outputLogPresenter.ProgressText = text;
        }

        /// <summary>
        /// Resets the value and text as well as hiding the bar, so the next SetProgressValue starts
        /// from a clean state.
        /// </summary>
        public void HideProgress()
        {
            _outputLogPresenter.ProgressVisible = false;
            _outputLogPresenter.ProgressValue = 0;
            _outputLogPresenter.ProgressText = string.Empty;
        }

        public void AddSuccess(string message)
        {
            _outputLogPresenter.AddSuccess(message);
        }

        public void RemoveSelectedComponents()
        {
            try
            {
                IsReadyToInstalling = false;
                // Only items flagged IsSelected are passed to the removal service.
                var components = ManagerComponents.GetOriginalItems().Where(c => c.IsSelected);
                _removeComponentsService.Remove(components, this);

                // Once the list is empty, the filter is cleared so that no stale filter stays
                // applied.
                if (ManagerComponents.Count == 0)
                    ClearFilter();

                FireCategoriesChanging();
            }
            finally
            {
                IsReadyToInstalling = true;
            }
        }

        public void RemoveComponent(ComponentMetaDataBase component)
        {
            // Reverses InitializeComponent and AddComponentToDictionary for this component.
            ManagerComponents.Remove(component);
            RemoveComponentFromDictionary(component);
            _synchronizer.Unsubscribe(component);
            base.SelectionManager.UnSubscribeToSelectionEvent(component);
        }

        private void RemoveComponentFromDictionary(ComponentMetaDataBase component)
        {
            switch (component)
            {
                case DeviceMetaData device:
                    _deviceFiles.Remove(device.UniqueId);
                    break;
                case MacroMetaData macro:
                    // A macro whose UniqueId was never registered is ignored instead of throwing.
                    if (!_macroFiles.ContainsKey(macro.UniqueId))
                        break;
                    _macroFiles[macro.UniqueId].Remove(macro.ModificationId);
                    // Drops the inner map once its last modification is removed, so no empty
                    // entries remain under a UniqueId.
                    if (_macroFiles[macro.UniqueId].Count == 0)
                        _macroFiles.Remove(macro.UniqueId);
                    break;
                case FunctionBlockMetaData fbMetaData:
                    _stComponentFiles.Remove(fbMetaData.ModificationLabel);
                    break;
                case FunctionMetaData fMetaData:
                    _stComponentFiles.Remove(fMetaData.ModificationLabel);
                    break;
            }
        }

        public async Task ImportComponents(Func<string[]> openFileDialog)
        {
            var files = openFileDialog.Invoke();
            // An empty array from the dialog means nothing was chosen, and the import service is
            // not called.
            if (files.Length == 0)
                return;

            var filesData = await _importComponentsToLocalLibrary.Import(files, this);
            FireOldComponentsFoundEvent(filesData.OldMacroFiles, filesData.OldDeviceFiles);
        }

        public async Task ExportComponents(Func<string> selectFolderDialog)
        {
            // If nothing is selected, the folder dialog is never shown.
            var components = ManagerComponents.Where(c => c.IsSelected).ToList();
            if (!components.Any())
                return;

            var folder = selectFolderDialog.Invoke();
            // A null folder is treated as a cancelled dialog.
            if (folder == null)
                return;

            await _exportComponentsFromLocalLibrary.Export(components, folder, this);
        }

        public string SelectMinRequiredVersionBy(ComponentMetaDataBase metaData)
        {
            // Returns an empty string when no version was recorded, the same value
            // AddComponentToLibrary uses to mean "none".
            if (!_minRequiredVersions.TryGetValue(metaData.UniquenessAttribute, out var version))
                return string.Empty;

            return version;
        }
    }
}
