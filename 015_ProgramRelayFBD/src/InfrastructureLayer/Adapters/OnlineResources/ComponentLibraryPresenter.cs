/*
 * Keeps an in-memory library of component files and presents it for selection, loading, removal,
 * import, export and installation into the project. Four lookup maps record the file path for each
 * known component, and one further map records an optional minimum version. The maps are keyed by
 * device UniqueId, by macro and style UniqueId plus ModificationId, and by ST ModificationLabel.
 * Entries come in through LoadComponent, which reads metadata from a zip stream, or through the
 * initialize and import services, which receive this presenter. Each entry is then registered for
 * selection, status sync and category display. Old-format files reported by those services collect
 * in two lists, which raise OldComponentFoundEvent and are drained by ReformatOldComponents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources.ExternalComponents;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
  public class ComponentLibraryPresenter : ComponentManagerBasePresenter<ComponentMetaDataBase>, IComponentLocalLibraryPresenter
  {
    private readonly HidingOuputLogPresenter _outputLogPresenter;
    private readonly IComponentsStatusSynchronizer _synchronizer;
    /// <summary>
    /// Pending old-format macro files, collected across initialize and import calls until
    /// ReformatOldComponents clears them.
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
    /// Outer key is the macro UniqueId and inner key its ModificationId, so several modifications
    /// of one macro can be listed at once, each with its own file.
    /// </summary>
    private readonly Dictionary<Guid, Dictionary<Guid, string>> _macroFiles;
    private readonly Dictionary<Guid, string> _deviceFiles;
    /// <summary>
    /// Function blocks and functions share this map and are keyed only by ModificationLabel, so a
    /// label used by either kind counts as already present for both.
    /// </summary>
    private readonly Dictionary<Guid, string> _stComponentFiles;
    /// <summary>
    /// Same two-level layout as the macro map, used for external components and looked up by
    /// visualization style data.
    /// </summary>
    private readonly Dictionary<Guid, Dictionary<Guid, string>> _styleFiles;
    /// <summary>
    /// Holds only non-empty minimum versions, keyed by the component's UniquenessAttribute.
    /// </summary>
    private readonly Dictionary<ComponentUniquenessAttribute, string> _minRequiredVersions;

    /// <summary>
    /// Raised only when at least one old-format macro or device file is pending.
    /// </summary>
    public event EventHandler OldComponentFoundEvent;

    public ComponentLibraryPresenter(
      ISelectionHeaderView view,
      HidingOuputLogPresenter logger,
      IComponentsStatusSynchronizer synchronizer,
      IReadFromFileService readFromFileService,
      IMetaDataReader metaDataReadersChain,
      ImportFromLocalLibraryToProjectService importComponentsToProject,
      IInitializeLocalLibraryService initializeLocalLibraryService,
      IImportComponentsToLocalLibraryService importComponentsToLocalLibrary,
      IExportComponentsFromLocalLibraryService exportComponentsFromLocalLibrary,
      ISpecification<ComponentMetaDataBase> componentExistsSpecification,
      RemoveComponentsService removeComponentsService,
      DeviceDescription projectDeviceDescription)
      : base(view)
    {
      _synchronizer = synchronizer;
      _readFromFileService = readFromFileService ?? throw new ArgumentNullException(nameof (readFromFileService));
      _outputLogPresenter = logger;
      _oldMacroFiles = new List<string>();
      _oldDeviceFiles = new List<string>();
      _macroFiles = new Dictionary<Guid, Dictionary<Guid, string>>();
      _deviceFiles = new Dictionary<Guid, string>();
      _stComponentFiles = new Dictionary<Guid, string>();
      _styleFiles = new Dictionary<Guid, Dictionary<Guid, string>>();
      _minRequiredVersions = new Dictionary<ComponentUniquenessAttribute, string>();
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
      // The service receives this presenter and returns the old-format files it found while
      // scanning.
      OldFormatFilesData filesData = await _initializeLocalLibraryService.Initialize(this);
      FireOldComponentsFoundEvent(filesData.OldMacroFiles, filesData.OldDeviceFiles);
    }

    private void FireOldComponentsFoundEvent(
      IEnumerable<string> oldMacroFiles,
      IEnumerable<string> oldDeviceFiles)
    {
      // The lists are appended to, not replaced, so files still pending from an earlier call raise
      // the event again. For example, if 2 files remain from initialization and an import finds 0,
      // the event still fires.
      _oldMacroFiles.AddRange(oldMacroFiles);
      _oldDeviceFiles.AddRange(oldDeviceFiles);
      if (!_oldMacroFiles.Any() && !_oldDeviceFiles.Any())
        return;
      OldComponentFoundEvent?.Invoke(this, EventArgs.Empty);
    }

    public async Task ReformatOldComponents(
      ICommandAsyncProcessor<ReformatBinaryFormatComponentsCommand> processor,
      CancellationToken token)
    {
      // Shows progress at 0 with the reformat caption; this method never hides the progress
      // afterwards.
      SetProgressValue(0, Properties.Resources.ReformatLibraryComponents);
      try
      {
        // Cancellation is swallowed so the pending lists are still cleared below; any other
        // exception propagates and leaves both lists intact.
        await processor.Handle(new ReformatBinaryFormatComponentsCommand(_oldMacroFiles, _oldDeviceFiles), token);
      }
      catch (OperationCanceledException)
      {
      }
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

    private async Task LoadComponent(
      string componentFile,
      ComponentTypesEnum componentType)
    {
      // The file service opens the file and the reader chain parses the zip stream as the given
      // component type.
      ComponentMetaDataBase componentMetaDataBase = await _readFromFileService.ReadAsync(
        componentFile,
        (stream => _metaDataReadersChain.ReadFromZipStreamAsync(stream, componentType)));
      // An identity already in the maps is skipped without error, so the first file loaded for
      // that identity keeps its entry.
      if (IsComponentLoaded(componentMetaDataBase))
        return;
      AddComponentToLibrary(componentMetaDataBase, componentFile);
    }

    private void AddComponentToLibrary(ComponentMetaDataBase metaData, string componentFile)
    {
      // An empty minimum version means nothing is stored in _minRequiredVersions for this
      // component.
      AddComponentToDictionary(metaData, string.Empty, componentFile);
      // A component with no group name is tagged with the resource placeholder group instead.
      metaData.Tags.Add(string.IsNullOrEmpty(metaData.GroupName) ? Properties.Resources.ComponentGroupMissing : metaData.GroupName);
      // In-project state is taken from the existence specification at load time only.
      SetProjectStatus(metaData, _componentExistsSpecification.IsSatisfied(metaData));
      InitializeComponent(metaData);
    }

    /// <summary>
    /// Checks the same keys that AddComponentToDictionary writes; any other metadata type counts as
    /// not loaded.
    /// </summary>
    private bool IsComponentLoaded(ComponentMetaDataBase componentMetaData)
    {
      switch (componentMetaData)
      {
        case DeviceMetaData deviceMetaData:
          return _deviceFiles.ContainsKey(deviceMetaData.UniqueId);
        case MacroMetaData macroMetaData:
          // Both levels must match, so a new ModificationId of a known macro is treated as a new
          // component.
          return _macroFiles.ContainsKey(macroMetaData.UniqueId) && _macroFiles[macroMetaData.UniqueId].ContainsKey(macroMetaData.ModificationId);
        case FunctionBlockMetaData functionBlockMetaData:
          return _stComponentFiles.ContainsKey(functionBlockMetaData.ModificationLabel);
        case FunctionMetaData functionMetaData:
          return _stComponentFiles.ContainsKey(functionMetaData.ModificationLabel);
        case ExternalComponentMetaData externalComponentMetaData:
          return _styleFiles.ContainsKey(externalComponentMetaData.UniqueId) && _styleFiles[externalComponentMetaData.UniqueId].ContainsKey(externalComponentMetaData.ModificationId);
        default:
          return false;
      }
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a duplicate key, so callers must rule out
    /// duplicates first, as LoadComponent does with IsComponentLoaded. Metadata of an unmatched
    /// type stores no file, but a non-empty minimum version is still recorded.
    /// </summary>
    public void AddComponentToDictionary(
      ComponentMetaDataBase componentMetaData,
      string minRequiredVersion,
      string componentFile)
    {
      switch (componentMetaData)
      {
        case DeviceMetaData deviceMetaData:
          _deviceFiles.Add(deviceMetaData.UniqueId, componentFile);
          break;
        case MacroMetaData macroMetaData:
          if (!_macroFiles.ContainsKey(macroMetaData.UniqueId))
            _macroFiles.Add(macroMetaData.UniqueId, new Dictionary<Guid, string>());
          _macroFiles[macroMetaData.UniqueId].Add(macroMetaData.ModificationId, componentFile);
          break;
        case FunctionBlockMetaData functionBlockMetaData:
          _stComponentFiles.Add(functionBlockMetaData.ModificationLabel, componentFile);
          break;
        case FunctionMetaData functionMetaData:
          _stComponentFiles.Add(functionMetaData.ModificationLabel, componentFile);
          break;
        case ExternalComponentMetaData externalComponentMetaData:
          if (!_styleFiles.ContainsKey(externalComponentMetaData.UniqueId))
            _styleFiles.Add(externalComponentMetaData.UniqueId, new Dictionary<Guid, string>());
          _styleFiles[externalComponentMetaData.UniqueId].Add(externalComponentMetaData.ModificationId, componentFile);
          break;
      }
      if (string.IsNullOrEmpty(minRequiredVersion))
        return;
      // A second non-empty version for the same UniquenessAttribute throws rather than overwriting
      // the first.
      _minRequiredVersions.Add(componentMetaData.UniquenessAttribute, minRequiredVersion);
    }

    /// <summary>
    /// Returns null when the identity is unknown, but throws InvalidOperationException for an
    /// unrecognized data type, unlike IsLocalFileExist, which returns false.
    /// </summary>
    public string GetComponentFileName(LocalLibraryComponentData componentData)
    {
      switch (componentData)
      {
        case DeviceComponentData deviceData:
          return _deviceFiles.GetValueOrDefault(deviceData.UniqueId);
        case MacroComponentData macroData:
          // Looks up the outer UniqueId first and only then the ModificationId, so a missing level
          // at either step yields null.
          return _macroFiles.TryGetValue(macroData.UniqueId, out Dictionary<Guid, string> macroModifications) ? macroModifications.GetValueOrDefault(macroData.ModificationId) : null;
        case StComponentData stData:
          return _stComponentFiles.GetValueOrDefault(stData.ModificationLabel);
        case VisualizationStyleComponentData styleData:
          return _styleFiles.TryGetValue(styleData.UniqueId, out Dictionary<Guid, string> styleModifications) ? styleModifications.GetValueOrDefault(styleData.ModificationId) : null;
        default:
          throw new InvalidOperationException(nameof (componentData));
      }
    }

    public bool IsLocalFileExist(LocalLibraryComponentData componentData)
    {
      switch (componentData)
      {
        case DeviceComponentData deviceData:
          return _deviceFiles.ContainsKey(deviceData.UniqueId);
        case MacroComponentData macroData:
          return _macroFiles.ContainsKey(macroData.UniqueId) && _macroFiles[macroData.UniqueId].ContainsKey(macroData.ModificationId);
        case StComponentData stData:
          return _stComponentFiles.ContainsKey(stData.ModificationLabel);
        case VisualizationStyleComponentData styleData:
          return _styleFiles.ContainsKey(styleData.UniqueId) && _styleFiles[styleData.UniqueId].ContainsKey(styleData.ModificationId);
        default:
          return false;
      }
    }

    /// <summary>
    /// Registers a component for selection events, status observation and the displayed list, then
    /// refreshes categories; RemoveComponent undoes the first three steps.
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
      // Installation is disabled during the import and re-enabled in finally, even if the import
      // throws.
      IsReadyToInstalling = false;
      try
      {
        // Passes every original item, not a list filtered by IsSelected as in
        // RemoveSelectedComponents.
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
    /// Each call makes the progress visible; HideProgress resets visibility, value and text
    /// together.
    /// </summary>
    public void SetProgressValue(int value, string text)
    {
      _outputLogPresenter.ProgressVisible = true;
      _outputLogPresenter.ProgressValue = value;
      _outputLogPresenter.ProgressText = text;
    }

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
        // A deferred LINQ query, evaluated only when the remove service enumerates it.
        IEnumerable<ComponentMetaDataBase> toRemove = ManagerComponents.GetOriginalItems().Where(c => c.IsSelected);
        _removeComponentsService.Remove(toRemove, this);
        // The filter is cleared once the library becomes empty, so no stale filter remains for
        // later loads.
        if (ManagerComponents.Count == 0)
          ClearFilter();
        FireCategoriesChanging();
      }
      finally
      {
        IsReadyToInstalling = true;
      }
    }

    /// <summary>
    /// Reverses InitializeComponent and also drops the file and minimum-version entries.
    /// </summary>
    public void RemoveComponent(ComponentMetaDataBase component)
    {
      ManagerComponents.Remove(component);
      RemoveComponentFromDictionary(component);
      _synchronizer.Unsubscribe(component);
      SelectionManager.UnSubscribeToSelectionEvent(component);
    }

    /// <summary>
    /// An empty inner map is dropped so outer ContainsKey checks stay meaningful. For example,
    /// macro U with modifications A and B becomes {U:{B}} after removing A, and U disappears after
    /// removing B.
    /// </summary>
    private void RemoveComponentFromDictionary(ComponentMetaDataBase component)
    {
      switch (component)
      {
        case DeviceMetaData deviceMetaData:
          _deviceFiles.Remove(deviceMetaData.UniqueId);
          break;
        case MacroMetaData macroMetaData:
          if (!_macroFiles.ContainsKey(macroMetaData.UniqueId))
            break;
          _macroFiles[macroMetaData.UniqueId].Remove(macroMetaData.ModificationId);
          if (_macroFiles[macroMetaData.UniqueId].Count != 0)
            break;
          _macroFiles.Remove(macroMetaData.UniqueId);
          break;
        case FunctionBlockMetaData functionBlockMetaData:
          _stComponentFiles.Remove(functionBlockMetaData.ModificationLabel);
          break;
        case FunctionMetaData functionMetaData:
          _stComponentFiles.Remove(functionMetaData.ModificationLabel);
          break;
        case ExternalComponentMetaData externalComponentMetaData:
          if (!_styleFiles.ContainsKey(externalComponentMetaData.UniqueId))
            break;
          _styleFiles[externalComponentMetaData.UniqueId].Remove(externalComponentMetaData.ModificationId);
          if (_styleFiles[externalComponentMetaData.UniqueId].Count != 0)
            break;
          _styleFiles.Remove(externalComponentMetaData.UniqueId);
          break;
      }
      // Runs for every component type; Remove on an absent key does nothing.
      _minRequiredVersions.Remove(component.UniquenessAttribute);
    }

    public async Task ImportComponents(Func<string[]> openFileDialog)
    {
      string[] str = openFileDialog();
      // An empty selection from the dialog ends the import with no service call.
      if (str.Length == 0)
        return;
      OldFormatFilesData filesData = await _importComponentsToLocalLibrary.Import(str, this);
      FireOldComponentsFoundEvent(filesData.OldMacroFiles, filesData.OldDeviceFiles);
    }

    public async Task ExportComponents(Func<string> selectFolderDialog)
    {
      // Returns before showing the folder dialog when nothing is selected, and a null path from
      // the dialog cancels the export.
      List<ComponentMetaDataBase> selectedComponents = ManagerComponents.Where(c => c.IsSelected).ToList();
      if (!selectedComponents.Any())
        return;
      string selectedPath = selectFolderDialog();
      if (selectedPath == null)
        return;
      await _exportComponentsFromLocalLibrary.Export(selectedComponents, selectedPath, this);
    }

    public string SelectMinRequiredVersionBy(ComponentMetaDataBase metaData)
    {
      string version;
      // Returns an empty string when no version was recorded, matching the empty value
      // AddComponentToLibrary uses for no requirement.
      return !_minRequiredVersions.TryGetValue(metaData.UniquenessAttribute, out version) ? string.Empty : version;
    }
  }
}
