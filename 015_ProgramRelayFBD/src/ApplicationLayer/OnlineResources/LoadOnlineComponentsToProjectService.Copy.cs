/*
 * Downloads the components selected in the online component manager, brings them into the project
 * and local library, and reports each outcome through the presenter. LoadComponents first drops
 * components already in the project, marks the rest as pending and sends analytics, then loads
 * macros, network devices, ST functions and ST function blocks in that order. Devices are saved to
 * a local folder and registered as templates. Other kinds are fetched from every online base path,
 * checked against their online metadata and imported from memory, after which the related library
 * entries have their project state re-evaluated. Failures set InProjectState to false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Analytics;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors;
using ProgramRelayFBD.DomainLayer.ST;
using Resources = ProgramRelayFBD.Properties.Resources;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public class LoadOnlineComponentsToProjectService
{
    private readonly IAnalyticsFacade _analytics;
    /// <summary>
    /// Decides whether a library entry counts as present in the project; used to reset
    /// InProjectState after an import.
    /// </summary>
    private readonly ISpecification<ComponentManagerOnlineEntity> _componentInProjectSpecification;
    private readonly IDeviceTemplateRepository _deviceTemplateRepository;
    private readonly IImportComponentToProject _importComponentToProject;
    private readonly ILoadFileService _loadFileService;
    /// <summary>
    /// Reads component metadata from a downloaded zip stream so the download can be checked against
    /// the online entry.
    /// </summary>
    private readonly IMetaDataReader _metaDataReadersChain;
    private readonly IOnlineBasePathsProvider _onlineBasePathsProvider;
    private readonly IReadFileFromServerService _readFileFromServer;

    public LoadOnlineComponentsToProjectService(
        ILoadFileService loadFileService,
        IImportComponentToProject importComponentToProject,
        IDeviceTemplateRepository deviceTemplateRepository,
        IReadFileFromServerService readFileFromServer,
        ISpecification<ComponentManagerOnlineEntity> componentInProjectSpecification,
        IAnalyticsFacade analyticsFacade,
        IMetaDataReader metaDataReader,
        IOnlineBasePathsProvider onlineBasePathsProvider)
    {
        _loadFileService = loadFileService;
        _importComponentToProject = importComponentToProject;
        _deviceTemplateRepository = deviceTemplateRepository;
        _readFileFromServer = readFileFromServer;
        _componentInProjectSpecification = componentInProjectSpecification;
        _analytics = analyticsFacade;
        _metaDataReadersChain = metaDataReader;
        _onlineBasePathsProvider = onlineBasePathsProvider ?? throw new ArgumentNullException(nameof(onlineBasePathsProvider));
    }

    /// <summary>
    /// Загружает компоненты в проект и обновляет библиотеку проекта
    /// </summary>
    public async Task LoadComponents(
        IEnumerable<ComponentManagerOnlineEntity> onlineComponents,
        IOnlineComponentManagerPresenter presenter,
        DeviceDescription projectDeviceDescription)
    {
        // Materialized once, because the sequence is filtered more than once and also serves as
        // the pool of library entries to refresh after imports.
        var components = onlineComponents.ToList();
        // Must run before the selection filter: selected components already in the project are
        // deselected here and reported as loaded, so they are not downloaded again.
        DeselectLoadedComponents(components, presenter);

        var selectedComponents = components.Where(c => c.IsSelected).ToList();

        // If everything selected was already loaded, the method ends here without analytics events
        // or downloads.
        if (selectedComponents.Count == 0)
        {
            return;
        }

        foreach (var component in selectedComponents)
        {
            // Null marks the state as unknown while loading; the loaders later set it to true,
            // false or the specification's result.
            component.InProjectState = null;
            await NotifyAnalyticsComponentLoaded(component);
        }

        await LoadSelectedComponents(selectedComponents, components, presenter, projectDeviceDescription);
    }

    /// <summary>
    /// Снимает выделение с загруженных ранее компонентов
    /// </summary>
    private static void DeselectLoadedComponents(
        IEnumerable<ComponentManagerOnlineEntity> onlineComponents,
        IOnlineComponentManagerPresenter presenter)
    {
        // Only entries whose InProjectState is exactly true are skipped; false or null still go on
        // to load.
        var loadedComponents = onlineComponents.Where(c => c.IsSelected && c.InProjectState == true);
        foreach (var component in loadedComponents)
        {
            component.IsSelected = false;
            presenter.AddSuccessMessage(string.Format(Resources.ComponentSuccesfullyLoaded, component.Name));
        }
    }

    private async Task NotifyAnalyticsComponentLoaded(ComponentManagerOnlineEntity component)
    {
        // Only macros, functions and function blocks produce an analytics event; every other type,
        // such as network devices, maps to null and sends nothing.
        var analyticsEvent = component.Type switch
        {
            ComponentTypesEnum.Macro => "MacroDownload",
            ComponentTypesEnum.Function => "FunctionDownload",
            ComponentTypesEnum.FunctionBlock => "FunctionBlockDownload",
            _ => null
        };

        if (analyticsEvent is not null)
        {
            await _analytics.SendEvent(analyticsEvent, component.Name);
        }
    }

    /// <summary>
    ///     Загрузить компоненты которые были явно выделены для загрузки
    /// </summary>
    private async Task LoadSelectedComponents(
        List<ComponentManagerOnlineEntity> selectedComponents, List<ComponentManagerOnlineEntity> libraryComponents,
        IOnlineComponentManagerPresenter presenter,
        DeviceDescription projectDeviceDescription)
    {
        // Macros run first; the refresh pool holds only macros, which are matched by the unique
        // ids reported through MacroTemplateStoredEvent during import.
        await LoadOnlineComponents(
            selectedComponents.OfType<OnlineMacro>().ToArray(),
            libraryComponents.OfType<OnlineMacro>(), presenter,
            successMessageFormat: Resources.MacroLoadedToProject,
            loadFailedMessageFormat: Resources.MacroLoadFail,
            fileExtension: ".tple");

        // Devices bypass the download-and-import pipeline and are written straight to the local
        // network devices folder.
        await LoadDeviceComponents(selectedComponents.OfType<OnlineLibraryNetDevice>(), presenter);

        // ST components receive the project device, so they are rejected when that device does not
        // support ST code.
        await LoadOnlineComponents(
            selectedComponents.OfType<OnlineStFunction>().ToArray(),
            libraryComponents.OfType<OnlineStFunction>(), presenter,
            successMessageFormat: Resources.StComponentLoadedToProject,
            loadFailedMessageFormat: Resources.StComponentLoadFail,
            fileExtension: ".fst",
            projectDeviceDescription: projectDeviceDescription);

        // For function blocks, the refresh pool holds both functions and function blocks, so any
        // function whose modification label appears in the import result is re-evaluated too.
        await LoadOnlineComponents(
            selectedComponents.OfType<OnlineStFunctionBlock>().ToArray(),
            libraryComponents.Where(c => c.Type == ComponentTypesEnum.FunctionBlock || c.Type == ComponentTypesEnum.Function),
            presenter,
            successMessageFormat: Resources.StComponentLoadedToProject,
            loadFailedMessageFormat: Resources.StComponentLoadFail,
            fileExtension: ".fbst",
            projectDeviceDescription: projectDeviceDescription);
    }

    private async Task LoadDeviceComponents(
        IEnumerable<ComponentManagerOnlineEntity> onlineComponents,
        IOnlineComponentManagerPresenter presenter)
    {
        foreach (var component in onlineComponents)
        {
            try
            {
                // Saves the component file into the local devices folder and returns its metadata
                // and the stored file name.
                var metaDataFile = await _loadFileService.LoadOnlineComponentToPathAsync(
                    component,
                    Brand.Current.LocalNetDevicesPath);
                presenter.AddSuccessMessage(string.Format(Resources.DeviceLoadedToProject, component.Name, Brand.Current.LocalNetDevicesPath));

                // Removes any template registered under this unique id before registering the
                // newly saved file.
                _deviceTemplateRepository.RemoveTemplate(component.UniqueId);
                _deviceTemplateRepository.AddTemplate(component.UniqueId, metaDataFile.ComponentFileName);

                component.InProjectState = true;
            }
            catch (WrongOnlineComponentModificationIdException)
            {
                // A modification id mismatch is reported as a library load error; any other
                // failure is reported as a missing file.
                MarkComponentLoadFailed(component, presenter, Resources.LoadComponentToProjectLibraryError);
            }
            catch (Exception)
            {
                MarkComponentLoadFailed(component, presenter, Resources.ComponentMissingFileError);
            }
            finally
            {
                // Runs on success and failure alike, so no device stays selected for another
                // attempt.
                component.IsSelected = false;
            }
        }
    }

    /// <summary>
    /// Загружает онлайновые компоненты
    /// </summary>
    /// <param name="selectedComponents">Выбранные компоненты</param>
    /// <param name="relatedLibraryComponents">Компоненты связанные с выбранными компонентами. Они будут обновлены после загрузки выбранных компонентов</param>
    /// <param name="presenter">Представитель менеджера компонентов</param>
    /// <param name="successMessageFormat">Шаблон сообщения об успешной загрузке</param>
    /// <param name="loadFailedMessageFormat">Шаблон сообщения об ошибке загрузки компонента</param>
    /// <param name="fileExtension">Расширение файла компонента</param>
    /// <param name="projectDeviceDescription">Устройство в проекте</param>
    private async Task LoadOnlineComponents(
        IReadOnlyCollection<ComponentManagerOnlineEntity> selectedComponents,
        IEnumerable<ComponentManagerOnlineEntity> relatedLibraryComponents,
        IOnlineComponentManagerPresenter presenter,
        string successMessageFormat,
        string loadFailedMessageFormat,
        string fileExtension,
        DeviceDescription? projectDeviceDescription = null)
    {
        // An empty batch returns at once; this also guarantees that FirstOrDefault below is not
        // null.
        if (!selectedComponents.Any())
        {
            return;
        }

        // Base paths are chosen by the first component's type; each caller passes components
        // filtered to a single class, so one lookup serves the whole batch.
        var serverPaths = _onlineBasePathsProvider.GetOnlineBasePaths(selectedComponents.FirstOrDefault().Type).ToList();

        // Unique ids of macros stored during the current import, filled by the domain event
        // handler below.
        var macrosIds = new List<Guid>();

        // The handler stays registered for the whole batch and is removed when the method exits
        // through the using; events raised by any import in that window land in macrosIds.
        using var _ = DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(ev =>
        {
            macrosIds.Add(ev.MacroUId);
            return Task.CompletedTask;
        });

        var libraryComponents = relatedLibraryComponents.ToArray();

        foreach (var component in selectedComponents)
        {
            try
            {
                // Components that are already loaded count as a success and are not downloaded.
                if (IsAlreadyLoaded(component))
                {
                    presenter.AddSuccessMessage(string.Format(successMessageFormat, component.Name));
                    continue;
                }

                // Only the ST calls pass a device, so macros are never rejected here; a null
                // device also passes the check.
                if (IsComponentNotSupportedInDevice(projectDeviceDescription))
                {
                    MarkComponentLoadFailed(component, presenter, Resources.StComponentNotSupported);
                    continue;
                }

                // Starts one download per base path, and all of them run concurrently.
                var downloadTasks = serverPaths.Select(serverPath => DownloadFileFromServer(component.FileName, serverPath));

                var allTasks = await Task.WhenAll(downloadTasks);
                // Task.WhenAll keeps the order of serverPaths, so the first path that returned a
                // stream wins: with paths [A, B], where A gives null and B a stream, B's stream is
                // used. If every path fails, the stream is null.
                var memoryStream = allTasks.FirstOrDefault(task => task is not null);

                MemoryStream? componentMemoryStream = null;

                if (memoryStream is not null)
                    componentMemoryStream = memoryStream;

                // The downloaded metadata must agree with the online entry before anything is
                // imported; on a mismatch the component is reported and skipped.
                if (!await TryLoadComponentToLibrary(component, componentMemoryStream))
                {
                    MarkComponentLoadFailed(component, presenter, Resources.LoadComponentToProjectLibraryError);
                    continue;
                }

                // Imports from the same stream that the metadata reader consumed, so
                // TryLoadComponentToProject rewinds it first.
                var result = await TryLoadComponentToProject(componentMemoryStream, fileExtension);

                // An import counts as successful only if it stored at least one macro or returned
                // at least one modification label.
                if (!TryUpdateLibrary(result))
                {
                    // Во время незначительной модификации файлов с макросами, может возникать ошибка
                    // если проект, в котором эти модификации были сохранены, сохранили после того, как было отредактировано онлайн-окружение
                    // В таком случае можно попробовать скачать макрос ещё раз
                    MarkComponentLoadFailed(component, presenter, Resources.LoadComponentToProjectLibraryError);
                    continue;
                }

                presenter.AddSuccessMessage(string.Format(successMessageFormat, component.Name));

                // Refreshes InProjectState on every related library entry matched by the stored
                // macro ids or returned labels, not only on the component that was downloaded.
                MarkLibraryComponentLoaded(libraryComponents, macrosIds, result.ModificationLabels);
                componentMemoryStream = null;
            }
            catch (WebException)
            {
                // A WebException is reported as a missing file; any other exception is reported as
                // a corrupted file, followed by the base exception text.
                MarkComponentLoadFailed(component, presenter, Resources.ComponentMissingFileError);
            }
            catch (Exception ex)
            {
                // Formats in two passes: the reason fills {1} now while {0} is written back
                // literally, and MarkComponentLoadFailed later fills {0} with the name. For
                // example, "Failed {0}: {1}" becomes "Failed {0}: <FileCorrupted text>" and then
                // "Failed Name: <FileCorrupted text>".
                MarkComponentLoadFailed(
                    component,
                    presenter,
                    string.Format(loadFailedMessageFormat, "{0}", Resources.FileCorrupted));
                presenter.AddErrorMessage(ex.GetBaseException().ToString());
            }
            finally
            {
                // Every component in the batch ends deselected whatever the outcome, including
                // those skipped by continue.
                component.IsSelected = false;
            }


            static bool IsAlreadyLoaded(ComponentManagerOnlineEntity component)
            {
                return component.InProjectState is true;
            }

            // Если в устройстве проекта не поддерживается исполнение кода, загрузка компонента также невозможна
            bool IsComponentNotSupportedInDevice([NotNullWhen(true)] DeviceDescription? projectDeviceDescription)
            {
                return projectDeviceDescription is not null &&
                       !StSupportedSpecification.Instance.IsSatisfied(projectDeviceDescription);
            }

            async Task<MemoryStream?> DownloadFileFromServer(string fileName, string baseAddress)
            {
                try
                {
                    var memoryStream = new MemoryStream();

                    // The callback copies the server stream into memory so the data outlives the
                    // read call.
                    await _readFileFromServer.Read(fileName, baseAddress, async stream => await stream.CopyToAsync(memoryStream));
                    return memoryStream;
                }
                catch (AggregateException ex)
                {
                    // Handle returns normally only when every inner exception is an
                    // HttpRequestException, and this path then yields null; any other inner
                    // exception is rethrown and fails the whole component.
                    ex.Flatten().Handle(item => item is HttpRequestException);
                    return null;
                }
            }

            async Task<bool> TryLoadComponentToLibrary(ComponentManagerOnlineEntity component, MemoryStream memoryStream)
            {
                // Reads the metadata from the zip stream and checks it against the online entry
                // with ComponentMetadataConsistencySpecification.
                var metaInfo = await _metaDataReadersChain.ReadFromZipStreamAsync(memoryStream, component.Type);
                var updatedSpecification = new ComponentMetadataConsistencySpecification(component);

                return updatedSpecification.IsSatisfied(metaInfo);
            }

            Task<ImportComponentResponce> TryLoadComponentToProject(MemoryStream memoryStream, string ext)
            {
                // Clearing right before the import keeps ids from earlier components in the batch
                // out of this import's result.
                macrosIds.Clear();
                // Rewinds the stream, because it was written by the download and then read for
                // metadata.
                memoryStream.Position = 0;

                return _importComponentToProject.ImportFromStream(new ImportFromStreamRequest(memoryStream, ext));
            }

            bool TryUpdateLibrary(ImportComponentResponce result)
            {
                return macrosIds.Any() || result.ModificationLabels.Any();
            }

            void MarkLibraryComponentLoaded(IEnumerable<ComponentManagerOnlineEntity> libraryComponents, ICollection<Guid> macrosIds, IReadOnlyCollection<Guid> modificationLabels)
            {
                libraryComponents
                    .Where(c => IsComponentLoaded(c, macrosIds, modificationLabels))
                    .ForEach(libraryComponent =>
                    {
                        // Sets the state from the specification, so a matched entry may still end
                        // up false if the specification does not find it in the project.
                        libraryComponent.InProjectState = _componentInProjectSpecification.IsSatisfied(libraryComponent);
                    });
            }
        }
    }

    private static bool IsComponentLoaded(ComponentManagerOnlineEntity component, ICollection<Guid> macroUniqueIds,
        IReadOnlyCollection<Guid> modificationLabels)
    {
        // Macros match by unique id against the stored macro ids, ST functions and blocks match by
        // modification label, and other types never match.
        return component switch
        {
            OnlineMacro macro => macroUniqueIds.Contains(macro.UniqueId),
            OnlineStFunction stFunction => modificationLabels.Contains(stFunction.ModificationLabel),
            OnlineStFunctionBlock stFunctionBlock => modificationLabels.Contains(stFunctionBlock.ModificationLabel),
            _ => false
        };
    }

    private static void MarkComponentLoadFailed(ComponentManagerOnlineEntity component, IOnlineComponentManagerPresenter presenter, string messageTemplate)
    {
        presenter.AddErrorMessage(string.Format(messageTemplate, component.Name));
        // False records the failure; LoadComponents and LoadOnlineComponents treat only true as
        // already loaded.
        component.InProjectState = false;
    }
}
