/*
 * Imports the components a user selected in the local library into the current project and reports
 * each outcome through the presenter. Import first sorts the selection by state and marks the
 * pending components with a null InProjectState. It then sends devices through
 * LoadDeviceToProject, and macros, ST functions and ST function blocks through
 * ImportComponentsToProject, in that order. Each processed component ends deselected, and every
 * failure goes through MarkComponentLoadFailed, which sets InProjectState to false. A successful
 * import also refreshes InProjectState on other library components the file brought in, so later
 * components in the same batch can be found already installed.
 */
using System.Diagnostics.CodeAnalysis;
using DomainTemplates;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public class ImportFromLocalLibraryToProjectService
{
    private readonly IDeviceTemplateRepository _deviceTemplateRepository;
    private readonly ICopyFileService _copyFileService;
    /// <summary>
    /// Decides, after an import, whether a library component counts as present in the project; its
    /// answer becomes that component's InProjectState.
    /// </summary>
    private readonly ISpecification<ComponentMetaDataBase> _componentInProjectSpecification;
    private readonly IImportComponentToProject _importComponentToProject;

    public ImportFromLocalLibraryToProjectService(IDeviceTemplateRepository deviceTemplateRepository,
        ICopyFileService copyFileService,
        ISpecification<ComponentMetaDataBase> componentInProjectSpecification,
        IImportComponentToProject importComponentToProject)
    {
        _deviceTemplateRepository = deviceTemplateRepository;
        _copyFileService = copyFileService;
        _componentInProjectSpecification = componentInProjectSpecification;
        _importComponentToProject = importComponentToProject;
    }

    public async Task Import(IEnumerable<ComponentMetaDataBase> components, IComponentLocalLibraryPresenter presenter,
        DeviceDescription? projectDeviceDescription)
    {
        var componentArray = components.ToArray();

        // Selected components already in the project need no work: they are only deselected and
        // reported as loaded. The null-conditional skips null entries in the sequence.
        foreach (var component in componentArray.Where(c => c?.IsSelected == true && c.InProjectState == true))
        {
            component.IsSelected = false;
            presenter.AddSuccess(string.Format(Resources.ComponentSuccesfullyLoaded, component.Name));
        }

        // Comparing with false excludes components whose InProjectState is null, so those are not
        // imported here.
        var notInstalledComponents = componentArray
            .Where(c => c?.IsSelected == true && c.InProjectState == false)
            .ToList();

        // With nothing to import, no state is changed and no import method runs.
        if (notInstalledComponents.Count == 0)
        {
            return;
        }

        foreach (var component in notInstalledComponents)
        {
            // Null marks these components as being imported while the branches below run.
            component.InProjectState = null;
        }

        // Devices go first, then macros, functions and function blocks. Macros get no device
        // description, so the ST support check is skipped for them.
        await LoadDeviceToProject(notInstalledComponents.OfType<DeviceMetaData>(), presenter);

        await ImportComponentsToProject(notInstalledComponents.OfType<MacroMetaData>(),
            componentArray.OfType<MacroMetaData>(),
            presenter,
            Resources.MacroLoadedToProject,
            Resources.MacroFileMissing,
            Resources.MacroLoadFail);

        await ImportComponentsToProject(notInstalledComponents.OfType<FunctionMetaData>(),
            componentArray.OfType<FunctionMetaData>(),
            presenter,
            Resources.StComponentLoadedToProject,
            Resources.StComponentFileMissing,
            Resources.StComponentLoadFail,
            projectDeviceDescription);

        // For function blocks the refresh list covers both ST function and ST function block
        // entries, so one file can mark either kind as installed.
        await ImportComponentsToProject(notInstalledComponents.OfType<FunctionBlockMetaData>(),
            componentArray.Where(c => c?.Type is ComponentTypesEnum.StFunctionBlock or ComponentTypesEnum.StFunction),
            presenter,
            Resources.StComponentLoadedToProject,
            Resources.StComponentFileMissing,
            Resources.StComponentLoadFail,
            projectDeviceDescription);
    }

    private async Task LoadDeviceToProject(IEnumerable<DeviceMetaData> notInstalledComponents,
        IComponentLocalLibraryPresenter presenter)
    {
        foreach (var component in notInstalledComponents)
        {
            try
            {
                var fileName = presenter.GetComponentFileName(LocalLibraryComponentData.FromMetaData(component));

                // The file is copied into the local devices folder, and the template for this id
                // is removed before it is added again, so the registration points at the new copy.
                var filePath = await _copyFileService.CopyFileToPathAsync(fileName, Brand.Current.LocalNetDevicesPath);
                _deviceTemplateRepository.RemoveTemplate(component.UniqueId);
                _deviceTemplateRepository.AddTemplate(component.UniqueId, filePath);
                component.InProjectState = true;
                presenter.AddSuccess(string.Format(Resources.DeviceLoadedToProject,
                    component.Name,
                    Brand.Current.LocalNetDevicesPath));
            }
            catch (Exception)
            {
                // Any exception, whatever its cause, is reported with the device-file-missing
                // message.
                MarkComponentLoadFailed(component, presenter, Resources.DeviceFileMissing);
            }
            finally
            {
                // Deselected whether the load succeeded or failed.
                component.IsSelected = false;
            }
        }
    }

    [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global", Justification = "marked with interface")]
    private async Task ImportComponentsToProject(IEnumerable<ComponentMetaDataBase> notInstalledComponents,
        IEnumerable<ComponentMetaDataBase> libraryComponents,
        IComponentLocalLibraryPresenter presenter,
        string successMessageFormat,
        string fileMissingMessageFormat,
        string loadFailedMessageFormat,
        DeviceDescription? projectDeviceDescription = null)
    {
        // Collects the ids of macro templates stored while ImportFromFile runs. The handler
        // registration is disposed when this method returns.
        var macrosIds = new List<Guid>();
        using var _ = DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(ev =>
        {
            macrosIds.Add(ev.MacroUId);
            return Task.CompletedTask;
        });

        var libraryComponentArray = libraryComponents.ToArray();

        foreach (var component in notInstalledComponents)
        {
            try
            {
                // A component may already be true here because an earlier file in this loop
                // imported it and the refresh below updated its state.
                if (component.InProjectState == true)
                {
                    presenter.AddSuccess(string.Format(successMessageFormat, component.Name));
                    continue;
                }

                // Only checked when a device description is given. A project device without ST
                // support fails every component in this call.
                if (projectDeviceDescription is { } && !StSupportedSpecification.Instance
                        .IsSatisfied(projectDeviceDescription))
                {
                    MarkComponentLoadFailed(component,
                        presenter,
                        Resources.StComponentNotSupported);
                    continue;
                }

                // Cleared for each file so that the ids tested below come only from this
                // component's import.
                macrosIds.Clear();
                var fileName = presenter.GetComponentFileName(LocalLibraryComponentData.FromMetaData(component));

                var result = await _importComponentToProject.ImportFromFile(new ImportFromFileRequest(fileName));

                // An import that stored no macros and returned no modification labels counts as
                // nothing imported: the state goes back to false and no message is shown.
                if (macrosIds.Any() || result.ModificationLabels.Any())
                {
                    presenter.AddSuccess(string.Format(successMessageFormat, component.Name));
                }
                else
                {
                    component.InProjectState = false;
                    continue;
                }

                // Refreshes every library component this file brought in, including ones later in
                // notInstalledComponents, which then take the early success path.
                foreach (var libraryComponent in libraryComponentArray.Where(c =>
                             IsComponentImported(c, macrosIds, result.ModificationLabels)))
                {
                    libraryComponent.InProjectState = _componentInProjectSpecification.IsSatisfied(libraryComponent);
                }
            }
            catch (Exception e) when (e is FileNotFoundException or DirectoryNotFoundException)
            {
                // A missing file or folder uses the file-missing message rather than the
                // load-failed one.
                MarkComponentLoadFailed(component, presenter, fileMissingMessageFormat);
            }
            catch (AggregateException e)
            {
                // Passing "{0}" as the first argument keeps a name placeholder in the message,
                // which MarkComponentLoadFailed then fills with the component name. The flattened
                // base exception goes to the log as detail.
                MarkComponentLoadFailed(component, presenter,
                    string.Format(loadFailedMessageFormat, "{0}",
                        Resources.FileCorrupted));
                presenter.AddErrorToLog(e.Flatten().GetBaseException().ToString());
            }
            catch (ImportDataVersionException e)
            {
                // The reason names the minimum version carried by the exception and is lowercased
                // before being inserted into the failure message.
                var errorMessageAddition =
                    string.Format(Resources.ComponentSupportedVersion, e.MinRequiredVersion).ToLower();
                MarkComponentLoadFailed(component, presenter,
                    string.Format(loadFailedMessageFormat, "{0}", errorMessageAddition));
            }
            catch (Exception)
            {
                // Any other exception is reported as a corrupted file, and the exception itself is
                // not logged.
                MarkComponentLoadFailed(component, presenter,
                    string.Format(loadFailedMessageFormat, "{0}",
                        Resources.FileCorrupted));
            }
            finally
            {
                component.IsSelected = false;
            }
        }
    }

    /// <summary>
    /// Macros are matched against the stored-macro ids, and functions and function blocks against
    /// the labels returned by the import. Any other type never counts as imported.
    /// </summary>
    private static bool IsComponentImported(ComponentMetaDataBase component, ICollection<Guid> macroUniqueIds,
        IReadOnlyCollection<Guid> modificationLabels) =>
        component switch
        {
            MacroMetaData macro => macroUniqueIds.Contains(macro.UniqueId),
            FunctionBlockMetaData functionBlock => modificationLabels.Contains(functionBlock.ModificationLabel),
            FunctionMetaData function => modificationLabels.Contains(function.ModificationLabel),
            _ => false
        };

    /// <summary>
    /// The message format must take the component name as {0}.
    /// </summary>
    private static void MarkComponentLoadFailed(ComponentMetaDataBase component,
        IComponentLocalLibraryPresenter presenter, string messageFormat)
    {
        component.InProjectState = false;
        presenter.AddErrorToLog(string.Format(messageFormat, component.Name));
    }
}
