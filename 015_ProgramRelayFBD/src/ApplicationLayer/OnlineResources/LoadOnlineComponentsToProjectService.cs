using System;
using System.Collections.Generic;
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
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    /// <summary>
    /// Конкретный сервис.
    /// Предоставляет сервисную операцию, которая сохраняет отмеченные выбранные пользователем
    /// Off-line компоненты онлайн библиотеки в проекте редактора.
    /// </summary>
    public class LoadOnlineComponentsToProjectService
    {
        private readonly IAnalyticsFacade _analytics;
        private readonly ISpecification<ComponentManagerOnlineEntity> _componentInProjectSpecification;
        private readonly IDeviceTemplateRepository _deviceTemplateRepository;
        private readonly IImportComponentToProject _importComponentToProject;
        private readonly ILoadFileService _loadFileService;
        private readonly IMetaDataReader _metaDataReadersChain;
        private readonly IOnlineBasePathsProvider _onlineBasePathsProvider;
        private readonly IReadFileFromServerService _readFileFromServer;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="loadFileService"> Сервис для загрузки файла с сервера.</param>
        /// <param name="importComponentToProject">Сервис, который добавляет все элементы из файла шаблона в проект </param>
        /// <param name="deviceTemplateRepository">Репозиторий с данными о файлах шаблонов</param>
        /// <param name="readFileFromServer">Сервис чтения файла с сервера</param>
        /// <param name="componentInProjectSpecification">Спецификация обслуживания данных о том подключен ли компонент к проекту</param>
        /// <param name="analyticsFacade">Сервис для отправки в аналитику информации о загрузке в проект офлайн компонентов</param>
        /// <param name="metaDataReader">Считыватель метаданных</param>
        /// <param name="onlineBasePathsProvider">Поставщик путей к базовым ресурсам офлайн компонентов</param>
        public LoadOnlineComponentsToProjectService
        (
            ILoadFileService loadFileService,
            IImportComponentToProject importComponentToProject,
            IDeviceTemplateRepository deviceTemplateRepository,
            IReadFileFromServerService readFileFromServer,
            ISpecification<ComponentManagerOnlineEntity> componentInProjectSpecification,
            IAnalyticsFacade analyticsFacade,
            IMetaDataReader metaDataReader,
            IOnlineBasePathsProvider onlineBasePathsProvider
        )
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
        /// Метод, который сохраняет отмеченные выбранные пользователем
        /// Off-line компоненты онлайн библиотеки в проекте редактора.
        /// </summary>
        /// <param name="onlineComponents">Коллекция компонентов онлайн библиотеки.</param>
        /// <param name="presenter">Интерфейс взаимодействия с окном онлайн менеджера компонентов.</param>
        /// <param name="projectDeviceDescription">Описание прибора редактируемого проекта.</param>
        public async Task LoadComponents(IEnumerable<ComponentManagerOnlineEntity> onlineComponents, IOnlineComponentManagerPresenter presenter, DeviceDescription projectDeviceDescription)
        {
            // The list is walked several times below, so the source is enumerated only once here.
            var components = onlineComponents.ToList();
            // Components already in the project are deselected and reported as loaded first, so
            // they get no analytics event and are not loaded again.
            DeselectLoadedComponents(components, presenter);

            var selectedComponents = components.Where(c => c.IsSelected).ToList();
            // This also returns when every selected component was already in the project; no
            // analytics event is sent then.
            if (selectedComponents.Count == 0)
            {
                return;
            }

            foreach (var selectedComponent in selectedComponents)
            {
                // A null state marks the component as pending. Each loader later sets it to true
                // or false, unless an earlier import in this batch marks it loaded first.
                selectedComponent.InProjectState = null;
                // The event is sent before any loading starts, so it is sent even when the load
                // later fails.
                await NotifyAnalyticsComponentLoaded(selectedComponent);
            }

            await LoadSelectedComponents(selectedComponents, components, presenter, projectDeviceDescription);
        }

        /// <summary>
        /// Метод, который снимает выбор с тех компонентов, которые уже подключены.
        /// </summary>
        /// <param name="onlineComponents">Коллекция компонентов онлайн библиотеки.</param>
        /// <param name="presenter">Интерфейс взаимодействия с окном онлайн менеджера компонентов.</param>
        private static void DeselectLoadedComponents(IEnumerable<ComponentManagerOnlineEntity> onlineComponents, IOnlineComponentManagerPresenter presenter)
        {
            // InProjectState is nullable, so both null and false count as not loaded here.
            foreach (var component in onlineComponents.Where(c => c.IsSelected && c.InProjectState == true))
            {
                component.IsSelected = false;
                presenter.AddSuccessMessage(string.Format(Resources.ComponentSuccesfullyLoaded, component.Name));
            }
        }

        /// <summary>
        /// Метод, который отправляет сообщение о том, что был загружен компонент определенного типа.
        /// </summary>
        /// <param name="component">Выбранный компонент.</param>
        private async Task NotifyAnalyticsComponentLoaded(ComponentManagerOnlineEntity component)
        {
            // Device templates and any other type map to null and send no event.
            var eventName = component.Type switch
            {
                ComponentTypesEnum.Macro => "MacroDownload",
                ComponentTypesEnum.StFunction => "FunctionDownload",
                ComponentTypesEnum.StFb => "FunctionBlockDownload",
                ComponentTypesEnum.VisualizationStyle => "StyleDownload",
                _ => null
            };

            if (eventName != null)
            {
                await _analytics.SendEvent(eventName, component.Name);
            }
        }

        /// <summary>
        /// Метод, который загружает выбранные компоненты.
        /// </summary>
        /// <param name="selectedComponents">Выбранные компоненты.</param>
        /// <param name="libraryComponents">Все компоненты.</param>
        /// <param name="presenter">Интерфейс взаимодействия с окном онлайн менеджера компонентов.</param>
        /// <param name="projectDeviceDescription">Описание прибора редактируемого проекта.</param>
        private async Task LoadSelectedComponents
        (
            List<ComponentManagerOnlineEntity> selectedComponents,
            List<ComponentManagerOnlineEntity> libraryComponents,
            IOnlineComponentManagerPresenter presenter,
            DeviceDescription projectDeviceDescription
        )
        {
            // Macros pass no device description or support specification, so the device support
            // check never rejects them.
            await LoadOnlineComponents
            (
                selectedComponents.OfType<OnlineMacro>().ToArray(),
                libraryComponents.OfType<OnlineMacro>().ToArray(),
                presenter,
                Resources.MacroLoadedToProject,
                Resources.MacroLoadFail,
                ".tple"
            );

            // Device templates skip the metadata check and the import. Their file is saved to the
            // local net devices folder and registered in the template repository.
            await LoadDeviceComponents(selectedComponents.OfType<OnlineLibraryNetDevice>().ToArray(), presenter);

            await LoadOnlineComponents
            (
                selectedComponents.OfType<OnlineStFunction>().ToArray(),
                libraryComponents.OfType<OnlineStFunction>().ToArray(),
                presenter,
                Resources.StComponentLoadedToProject,
                Resources.StComponentLoadFail,
                ".fst",
                projectDeviceDescription,
                StSupportedSpecification.Instance,
                Resources.StComponentNotSupported
            );

            // The library side includes ST functions as well as blocks. This lets a block import
            // that also brings in functions mark those function entries as in the project.
            await LoadOnlineComponents
            (
                selectedComponents.OfType<OnlineStFunctionBlock>().ToArray(),
                libraryComponents
                .Where(c => c.Type == ComponentTypesEnum.StFb || c.Type == ComponentTypesEnum.StFunction)
                .ToArray(),
                presenter,
                Resources.StComponentLoadedToProject,
                Resources.StComponentLoadFail,
                ".fbst",
                projectDeviceDescription,
                StSupportedSpecification.Instance,
                Resources.StComponentNotSupported
            );

            await LoadOnlineComponents
            (
                selectedComponents.OfType<OnlineVisualizationStyle>().ToArray(),
                libraryComponents.OfType<OnlineVisualizationStyle>().ToArray(),
                presenter,
                Resources.VisualizationStyleLoadedToProject,
                Resources.VisualizationStyleLoadFail,
                ".style",
                projectDeviceDescription,
                VisualizationStyleSupportedSpecification.Instance,
                Resources.VisualizationStyleNotSupported
            );
        }

        /// <summary>
        /// Метод, который загружает выбранные компоненты необходимого типа.
        /// </summary>
        /// <param name="onlineComponents">Выбранные компоненты.</param>
        /// <param name="presenter">Интерфейс взаимодействия с окном онлайн менеджера компонентов.</param>
        private async Task LoadDeviceComponents(IEnumerable<ComponentManagerOnlineEntity> onlineComponents, IOnlineComponentManagerPresenter presenter)
        {
            foreach (var component in onlineComponents)
            {
                try
                {
                    // The downloaded file is saved under Brand.Current.LocalNetDevicesPath.
                    var file = await _loadFileService.LoadOnlineComponentToPathAsync
                        (component, Brand.Current.LocalNetDevicesPath);

                    presenter.AddSuccessMessage
                        (string.Format(Resources.DeviceLoadedToProject, component.Name, Brand.Current.LocalNetDevicesPath));

                    // The old entry is removed before the new one is added, so reloading a device
                    // replaces its template under the same UniqueId.
                    _deviceTemplateRepository.RemoveTemplate(component.UniqueId);
                    _deviceTemplateRepository.AddTemplate(component.UniqueId, file.ComponentFileName);

                    component.InProjectState = true;
                }
                catch (WrongOnlineComponentModificationIdException)
                {
                    MarkComponentLoadFailed(component, presenter, Resources.LoadComponentToProjectLibraryError);
                }
                catch (Exception)
                {
                    MarkComponentLoadFailed(component, presenter, Resources.ComponentMissingFileError);
                }
                finally
                {
                    // This runs on success and on failure, so the component is never left
                    // selected.
                    component.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Метод, который загружает онлайн компоненты.
        /// </summary>
        /// <param name="selectedComponents">Выбранные компоненты.</param>
        /// <param name="relatedLibraryComponents">Компоненты онлайн библиотеки.</param>
        /// <param name="presenter">Интерфейс взаимодействия с окном онлайн менеджера компонентов.</param>
        /// <param name="successMessageFormat">Формат сообщения о том, что компонент подключен к проекту.</param>
        /// <param name="loadFailedMessageFormat">Формат сообщения о том, что подключить компонент к проекту не удалось.</param>
        /// <param name="fileExtension">Расширение файла.</param>
        /// <param name="projectDeviceDescription">Описание прибора редактируемого проекта.</param>
        /// <param name="deviceSupportSpecification">Спецификация поддерживаемых устройств.</param>
        /// <param name="deviceNotSupportedMessage">Сообщение о том, что не поддерживаемое устройство.</param>
        private async Task LoadOnlineComponents
        (
            IReadOnlyCollection<ComponentManagerOnlineEntity> selectedComponents,
            IEnumerable<ComponentManagerOnlineEntity> relatedLibraryComponents,
            IOnlineComponentManagerPresenter presenter,
            string successMessageFormat,
            string loadFailedMessageFormat,
            string fileExtension,
            DeviceDescription projectDeviceDescription = null,
            ISpecification<DeviceDescription> deviceSupportSpecification = null,
            string deviceNotSupportedMessage = null
        )
        {
            // Base paths are looked up only for a non-empty batch. The FirstOrDefault below relies
            // on this check.
            if (!selectedComponents.Any())
            {
                return;
            }

            // Base paths come from the first component's type. Every caller filters with OfType,
            // so all components in one call share that type.
            List<string> serverPaths = _onlineBasePathsProvider.GetOnlineBasePaths(selectedComponents.FirstOrDefault().Type).ToList();
            var macrosIds = new List<Guid>();
            var styleIds = new List<Guid>();

            // These handlers collect the macro and style ids stored during an import. The
            // registration is released when this method returns.
            using var _ = DomainEvents.RegisterAsyncHandler((MacroTemplateStoredEvent ev) =>
            {
                macrosIds.Add(ev.MacroUId);

                return Task.CompletedTask;
            }).Union(DomainEvents.RegisterAsyncHandler((VisualizationStyleAdded ev) =>
            {
                styleIds.Add(ev.StyleUniqueId);

                return Task.CompletedTask;
            }));

            // This is materialized once because it is filtered again after each successful import.
            var libraryComponents = relatedLibraryComponents.ToArray();

            foreach (var component in selectedComponents)
            {
                try
                {
                    // An earlier import in this batch may already have marked this component as in
                    // the project. It is then reported as loaded without a download.
                    if (IsComponentAlreadyLoaded(component))
                    {
                        presenter.AddSuccessMessage(string.Format(successMessageFormat, component.Name));
                        continue;
                    }

                    // The specification checks the project device, not the component, so the
                    // result is the same for every component in one call.
                    bool componentNotSupported = projectDeviceDescription != null &&
                                                 deviceSupportSpecification != null &&
                                                 !deviceSupportSpecification.IsSatisfied(projectDeviceDescription);
                    if (componentNotSupported)
                    {
                        MarkComponentLoadFailed(component, presenter, deviceNotSupportedMessage);
                        continue;
                    }

                    //Поиск файла компонента по имеющимся эндпоинтам
                    var tasks = serverPaths.Select(serverPath => LoadComponentFromServer(component.FileName, serverPath))
                        .ToArray();

                    // All base paths are queried in parallel. A path that fails with
                    // HttpRequestException gives null instead of failing the whole set.
                    var streams = await Task.WhenAll(tasks);

                    // The stream is taken in base-path order, not in order of completion.
                    MemoryStream memoryStream = streams.FirstOrDefault(stream => stream is not null);

                    //Проверка метаданных компонента на актуальность и возможность его использования
                    if (!await IsComponentMetaDataRelevant(component, memoryStream))
                    {
                        MarkComponentLoadFailed(component, presenter, Resources.LoadComponentToProjectLibraryError);
                        continue;
                    }

                    // The ids are cleared just before the import, so ids from the previous
                    // component's import are not counted for this one.
                    macrosIds.Clear();
                    styleIds.Clear();

                    // The copy left the position at the end, and the metadata read may have moved
                    // it. The import must read from the start.
                    memoryStream.Position = 0;

                    var result = await _importComponentToProject.ImportFromStream(new ImportFromStreamRequest(memoryStream, fileExtension));

                    // An import counts only if it raised a macro or style event or returned a
                    // modification label. Otherwise the component is marked not in the project and
                    // the log tells it failed.
                    bool elementsImported = macrosIds.Any() || styleIds.Any() || result.ModificationLabels.Any();
                    if (!elementsImported)
                    {
                        MarkComponentLoadFailed(component, presenter, Resources.LoadComponentToProjectLibraryError);
                        continue;
                    }

                    presenter.AddSuccessMessage(string.Format(successMessageFormat, component.Name));

                    //Обновление InProjectState для всех компонентов библиотеки
                    libraryComponents.Where(c => IsComponentLoaded(c, macrosIds, styleIds, result.ModificationLabels))
                        .ForEach(libraryComponent => libraryComponent.InProjectState = _componentInProjectSpecification.IsSatisfied(libraryComponent));
                    memoryStream = null;
                }
                catch (WebException)
                {
                    MarkComponentLoadFailed(component, presenter, Resources.ComponentMissingFileError);
                }
                catch (VisualizationModuleNotLoadedException)
                {
                    MarkComponentLoadFailed(component, presenter, Resources.VisualizationStyleModuleNotLoaded);
                }
                catch (Exception e)
                {
                    // The format takes two arguments. Passing "{0}" keeps a placeholder that
                    // MarkComponentLoadFailed fills with the name. For example, "Failed {0}: {1}"
                    // becomes "Failed {0}: <FileCorrupted>" and then "Failed X: <FileCorrupted>".
                    MarkComponentLoadFailed(component, presenter, string.Format(loadFailedMessageFormat, "{0}", Resources.FileCorrupted));
                    // The full base exception text is logged as a separate error message.
                    presenter.AddErrorMessage(e.GetBaseException().ToString());
                }
                finally
                {
                    // Finally also runs on continue, so every path deselects the component.
                    component.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Метод, котрый проверяет, что компонент уже был загружен.
        /// </summary>
        /// <param name="component">Выбранный компонент.</param>
        /// <param name="macroUniqueIds">Уникальные идентификаторы макросов.</param>
        /// <param name="styleUniqueIds">Уникальные идентификаторы стилей визуализации.</param>
        /// <param name="modificationLabels">Уникальные идентификаторы компонентов функций и функциональных блоков.</param>
        private static bool IsComponentLoaded(ComponentManagerOnlineEntity component, ICollection<Guid> macroUniqueIds, ICollection<Guid> styleUniqueIds, IReadOnlyCollection<Guid> modificationLabels)
        {
            // Macros and styles match by UniqueId against ids from domain events. ST functions and
            // blocks match by ModificationLabel from the import result. Other types never match.
            return component switch
            {
                OnlineMacro c => macroUniqueIds.Contains(c.UniqueId),
                OnlineVisualizationStyle c => styleUniqueIds.Contains(c.UniqueId),
                OnlineStFunction c => modificationLabels.Contains(c.ModificationLabel),
                OnlineStFunctionBlock c => modificationLabels.Contains(c.ModificationLabel),
                _ => false
            };
        }

        /// <summary>
        /// Метод, который обозначает, что компонент не загружен.
        /// </summary>
        /// <param name="component">Компонент.</param>
        /// <param name="presenter">Интерфейс взаимодействия с окном онлайн менеджера компонентов.</param>
        /// <param name="messageTemplate">Шаблон сообщения об ошибке.</param>
        private static void MarkComponentLoadFailed(ComponentManagerOnlineEntity component, IOnlineComponentManagerPresenter presenter, string messageTemplate)
        {
            // The template must hold {0} for the component name.
            presenter.AddErrorMessage(string.Format(messageTemplate, component.Name));
            component.InProjectState = false;
        }

        /// <summary>
        /// Метод, который проверяет, что компонент уже был загружен.
        /// </summary>
        /// <param name="component">Выбранный компонент.</param>
        private static bool IsComponentAlreadyLoaded(ComponentManagerOnlineEntity component)
        {
            // A null state counts as not loaded.
            return component.InProjectState == true;
        }

        /// <summary>
        /// Метод, который загружает компонент с сервера.
        /// </summary>
        /// <param name="fileName">Наименование файла.</param>
        /// <param name="baseAddress">Базовый путь к файлу.</param>
        private async Task<MemoryStream> LoadComponentFromServer(string fileName, string baseAddress)
        {
            try
            {
                // Each base path gets its own buffer, so the parallel reads never share one
                // stream.
                var memoryStream = new MemoryStream();
                await _readFileFromServer.Read(
                    fileName,
                    baseAddress,
                    async stream => await stream.CopyToAsync(memoryStream));

                return memoryStream;
            }
            catch (HttpRequestException)
            {
                return null;
            }
            catch (AggregateException ex)
            {
                // Handle rethrows any inner exception that is not an HttpRequestException. Only
                // HTTP failures become null. Any other non-aggregate exception propagates, fails
                // Task.WhenAll and is caught by the caller's catch blocks.
                ex.Flatten().Handle(item => item is HttpRequestException);

                return null;
            }
        }

        /// <summary>
        /// Метод, который проверяет метаданные компонента.
        /// </summary>
        /// <param name="component">Выбранный компонент.</param>
        /// <param name="memoryStream">Данные компонента в потоке.</param>
        private async Task<bool> IsComponentMetaDataRelevant(ComponentManagerOnlineEntity component, MemoryStream memoryStream)
        {
            // The component type is passed along with the stream, so the chain can pick the
            // matching metadata reader.
            var metaData = await _metaDataReadersChain.ReadFromZipStreamAsync(memoryStream, component.Type);
            // The downloaded metadata must agree with the online description of the same
            // component.
            var specification = new ComponentMetadataConsistencySpecification(component);

            return specification.IsSatisfied(metaData);
        }
    }
}
