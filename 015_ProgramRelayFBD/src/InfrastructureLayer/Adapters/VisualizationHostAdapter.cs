/*
 * Connects the visualization editor to the main application. It covers screen tabs in the dock
 * manager, the property grid and tooltips, the library browser, project variables, command
 * processors for logic and simulation, and variable copy and paste. Most calls go straight to the
 * main presenter in _host and its view. A pasted variable passes through three stages:
 * device-specific validators, then a comparer that returns an existing equal variable instead of
 * adding a duplicate, then an ordered chain of adapters before it joins the project document.
 * Packing and unpacking variables reuse the project serializer on a temporary document.
 */
using Jalmenex.General.Interfaces;
using DomainTemplates.Specifications;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    using CommandProcessor;
    using DomainTemplates;
    using Managers;
    using Nevron.Diagram.WinForm;
    using Nevron.UI.WinForm.Controls;
    using Nevron.UI.WinForm.Docking;
    using Jalmenex.ExternalInterfaces;
    using Jalmenex.ExternalInterfaces.Interfaces;
    using Jalmenex.General;
    using Jalmenex.ProgrammableRelay;
    using Jalmenex.ProgrammableRelay.ContainersVer2;
    using Jalmenex.ProgrammableRelay.Series200;
    using ProgramRelayFBD.ApplicationLayer;
    using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
    using ProgramRelayFBD.ApplicationLayer.Interfaces;
    using ProgramRelayFBD.ApplicationLayer.Simulation;
    using ProgramRelayFBD.DomainLayer;
    using ProgramRelayFBD.DomainLayer.Exceptions;
    using ProgramRelayFBD.DomainLayer.PasteToDiagram;
    using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
    using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
    using ProgramRelayFBD.DomainLayer.VariableDescriptors;
    using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
    using ProgramRelayFBD.Helper;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
    using ProgramRelayFBD.Models;
    using ProgramRelayFBD.Presenters;
    using ProgramRelayFBD.Properties;
    using ProgramRelayFBD.Proxies;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using ExternalResources = Jalmenex.ExternalInterfaces.Properties.Resources;

    internal sealed class VisualizationHostAdapter : BaseHostAdapter, IHostContract, IShowingMessage, IDeviceDescriptor, ISelectVariableDescriptor, IProjectModifier, ILibraryController, ISerializeComponent
    {
        private const string Series200ResourceFileName = "Resources.Series200.xml";
        private const string Series200ButtonEventsResourceFileName = "Resources.Series200ButtonEvents.xml";
        /// <summary>
        /// Built once from the device description in the constructor. AddVariable requires every
        /// validator to pass.
        /// </summary>
        private readonly IReadOnlyList<CanSupportVariableValidator> _variablesValidators;
        /// <summary>
        /// Applied in list order by AdaptVariable, each adapter receiving the previous one's
        /// output.
        /// </summary>
        private readonly IEnumerable<VariableToProjectAdapter> _variableAdapters;
        /// <summary>
        /// Decides whether a pasted variable matches one already in the project, using the network,
        /// array and array-element equality rules.
        /// </summary>
        private readonly PasteVariableComparer _addVariableComparer;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISimulationVariableRepository _simulationVariableRepository;
        private readonly IToolbarCommandCollection _toolbarCommandCollection;
        private readonly IDeviceTargetRepository _deviceTargetRepository;
        private readonly IVariableUniqueIdModificatorSerializer _variableUniqueIdModificatorSerializer;

        public VisualizationHostAdapter(
            FormPresenter host,
            IEventAggregator eventAggregator,
            ISimulationVariableRepository simulationVariableRepository,
            IToolbarCommandCollection toolbarCommandCollection,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IDeviceTargetRepository deviceTargetRepository,
            IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer)
            : base(host, projectSettingsModelRepo)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _simulationVariableRepository = simulationVariableRepository;
            _toolbarCommandCollection = toolbarCommandCollection;
            _deviceTargetRepository = deviceTargetRepository;
            _variableUniqueIdModificatorSerializer = variableUniqueIdModificatorSerializer ?? throw new ArgumentNullException(nameof(variableUniqueIdModificatorSerializer));

            // Device capabilities such as float and retain support are read from this description
            // only once, here.
            DeviceDescription description = _host.GetDeviceDescription();
            // ToArray runs the validator iterator immediately, so each validator is created once
            // instead of on every AddVariable call.
            _variablesValidators = CreateVariableValidators(description).ToArray();

            List<IVariablesEqualityRule> rules = new List<IVariablesEqualityRule>
            {
                new NetworkVariablesEqualityRule(),
                new ArrayVariableEqualityRule(),
                new ArrayElementEqualityRule(),
            };
            _addVariableComparer = new PasteVariableComparer(rules);

            // Order matters: the clone adapter runs first, and the network adapter then works on
            // whatever the clone adapter returned.
            _variableAdapters = new List<VariableToProjectAdapter>
            {
                new CloneVariableOnSameIdAndDifferentType(),
                new NetworkVariableAdapter(_host),
            };
        }
        public IVariableDescriptor EmptyVariableDescriptor => EmptyVariableInfo.Instance;

        public CommandManager GetCommandManager() => Program.CommandsManager;

        public void OnNameScreenChanged(string name, NUIDocument documentTab)
        {
            // The property grid caption is updated even when no tab is given. The tab text is
            // taken from the view's document title, not from the name argument.
            Program.MainForm.propertyGrid.Text = string.Format(CultureInfo.CurrentCulture, ExternalResources.String5, name);
            if (documentTab == null)
            {
                return;
            }

            if (documentTab.Client is IViewPanel viewPanel)
            {
                // The cast throws if the panel's main view is of another type. A null main view
                // leaves the tab text unchanged.
                IVisualizationItemView view = (IVisualizationItemView)viewPanel.GetMainView();
                if (view != null)
                {
                    documentTab.Text = view.Document.Title;
                }
            }
        }

        public void RemoveContainer(NUIDocument tab) => _host.View.DockManager.DocumentManager.RemoveDocument(tab);

        public void ActivateContainer(NUIDocument tab)
        {
            IDockManagerContainer host = _host.View;
            host.DockManager.DocumentManager.ActiveDocument = tab;
        }

        public void AddContainer(Control container, string title)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            NDockManager dockManager = _host.View.DockManager;

            // Painting is suspended while the document is created and attached. ResumePainting
            // sits in finally, so it runs even if adding the document throws.
            try
            {
                dockManager.SuspendPainting();

                NUIDocument nuiDocument = new NUIDocument(title);

                CommandCollection commandCollection = new CommandCollection(false);
                // Registers a callback on the container that removes this command collection from
                // the shared command manager.
                DisposedComponent.Register(container, () => Program.CommandsManager.RemoveCollection(commandCollection));

                nuiDocument.Client = container;
                dockManager.DocumentManager.AddDocument(nuiDocument);
            }
            finally
            {
                dockManager.ResumePainting(true);
            }
        }

        public IEnumerable<NUIDocument> GetDocumentTabs()
        {
            IDockManagerContainer host = _host.View;
            return host.DockManager.DocumentManager.Documents;
        }

        public void OnGridEnabled(object drawingView)
        {
            if (drawingView is NDrawingView view)
            {
                // Toggles the grid by passing the inverse of its current visibility. Arguments
                // that are not an NDrawingView are ignored.
                DrawingView.ChangeGridView(!view.Grid.Visible, view);
            }
        }

        public void SelectPropertyElement(ISelectableElement selectableElement)
        {
            IObjectPropertyView view = _host.View;
            view.SelectElement(selectableElement);
        }

        public void SetTooltipElement(NDrawingView view, string title = null, string content = null) => _host.View.SetControlTooltip(view, title, content);

        public void ResetTooltipElement() => _host.View.ResetControlTooltip();

        public void ReinitializeLibrary(IViewPanel panel) => _host.View.LibraryPresenter.ReinitializeLibrary(panel);

        public void SetModifiedProject() => _host.SetModifiedProject();

        public ISourceData GetSourceData() => Brand.Current.GetTargetsSource();

        public IVariableSource GetVariableSource()
        {
            // Throws when no project document is open. The variable source always comes from the
            // current project document.
            DrawingDocument document = _host.View.GetProjectDocument() ?? throw new InvalidOperationException();
            return document.GetVariablesSource();
        }

        public IModifiedEventHandler GetModifiedEventHandler() => _host.View;

        public void UpdateTitleDocument(IDocument doc) => _host.UpdateTitleDocument(doc);

        public IVariableDescriptor GetVariableDescriptor(System.Guid idVariableDescriptor)
        {
            // Looks only in the first scheme document, and First throws if there are none. An
            // unknown id yields the shared empty descriptor rather than null.
            IVariableDescriptor variable = _host.GetSchemeDocuments().First()
                              .GetVariableDescriptor(idVariableDescriptor);
            if (variable == null)
            {
                return EmptyVariableInfo.Instance;
            }

            return variable;
        }

        public void UpdateUserProgram()
        {
            IUpdateUserProgramService view = _host.View;
            view.SetNeedUpdateProgram();
        }

        public IVariableDescriptor AddVariable(IVariableDescriptor variable)
        {
            // Only BaseVariableInfo instances can be added; any other descriptor throws.
            if (variable is not BaseVariableInfo baseVariable)
            {
                throw new InvalidOperationException();
            }

            List<string> log = new List<string>();
            // All stops at the first failing validator, so the log holds messages only up to that
            // validator. They are joined one per line into the exception text.
            if (!_variablesValidators.All(v => v.Validate(baseVariable, log)))
            {
                StringBuilder sb = new StringBuilder();
                foreach (string s in log)
                {
                    sb.AppendLine(s);
                }

                throw new ArgumentException(sb.ToString());
            }

            DrawingDocument document = _host.View.GetProjectDocument() ?? throw new InvalidOperationException();
            VariableInfoManager variables = document.ManagerInfoVariables;

            List<BaseVariableInfo> currentVariables = variables.GetVariables().ToList();
            // An equal variable already in the project is returned unchanged, so pasting the same
            // variable twice leaves a single project variable.
            BaseVariableInfo equalVariable = currentVariables.FirstOrDefault(v => _addVariableComparer.Equals(v, baseVariable));
            if (equalVariable != null)
            {
                return equalVariable;
            }

            // Adapters see the list as it was before this add. The adapted result is owned by the
            // project document.
            BaseVariableInfo adaptedVariable = AdaptVariable(baseVariable, currentVariables, document.UniqueId);
            variables.Add(adaptedVariable);
            return adaptedVariable;
        }

        public void ShowWarningToUser(string message)
        {
            _host.View.PopupNotifyService.ShowSystemMessage(
                new MessageItem(
                    Brand.Current.AppTitle,
                    message,
                    null),
                true,
                JalmenexSystemImages.Exclamation);
        }

        private BaseVariableInfo AdaptVariable(BaseVariableInfo info, IEnumerable<BaseVariableInfo> currentVariables, Guid ownerId)
        {
            // Materialized once so that every adapter sees the same list.
            List<BaseVariableInfo> variables = currentVariables.ToList();
            BaseVariableInfo adapted = info;
            foreach (VariableToProjectAdapter adapter in _variableAdapters)
            {
                // Each adapter gets the previous adapter's result. For example, if the first
                // returns a clone, the second adapts that clone, not the original argument.
                adapted = adapter.AdaptVariable(adapted, variables);
            }

            // The owner is set on the final object, which may be a different instance from the
            // argument if an adapter replaced it.
            adapted.OwnerUniqueId = ownerId;
            return adapted;
        }

        public VisualizationResources GetVisualizationResources() => new VisualizationResources(Series200ResourceFileName, Series200ButtonEventsResourceFileName);

        public NLibraryBrowser LibraryBrowser => _host.View.LibraryPresenter.LibraryBrowser;

        public string DevicePackageLocation => JalmenexLogicFolderPath.JalmenexLogicBinDevicePath;

        public string ImagePackagePath => Brand.Current.ImagePackagePath;

        public CommandProcessor.BaseCommandProcessor CreateLogicCommandProcessor(CommandProcessor.ICommandProcessor externalVisualizationProcessor)
        {
            // The container selection service gets the project's variable manager, or null when no
            // project document is open.
            SelectVariableFromContainersService selectContainersService = new SelectVariableFromContainersService(_host, _host.CreateVariablePageFactoryByProject(), _host.View.GetProjectDocument()?.ManagerInfoVariables, _host, _projectSettingsModelRepo, GetDeviceDescription());
            UpdateSimulationVariableService updateSimTagsService = new UpdateSimulationVariableService(_simulationVariableRepository);
            SimulationToolbarCommandService simulationToolbarCommandService = new SimulationToolbarCommandService(externalVisualizationProcessor, _toolbarCommandCollection);

            // GetVariableSource still throws when no project document is open. The simulation
            // processor is given the editor's external processor for toolbar commands.
            CommandProcessor.BaseCommandProcessor logicContainerCommandProcessor = new LogicInputCommandProcessor(
                new ExternalVisualizationHost(GetVariableSource(), selectContainersService),
                _host,
                new SimulationCommandProcessor(updateSimTagsService, simulationToolbarCommandService, _host.View, null));
            return logicContainerCommandProcessor;
        }

        public CommandProcessor.IEventHandler GetVariableEventHandler()
        {
            DrawingDocument drawingDocument = _host.GetSchemeDocuments().First();
            VariableInfoManager variables = drawingDocument.ManagerInfoVariables;
            // Only devices whose family is a ContainersVer2System are supported. Without a device
            // description, or with another family, the method throws.
            ContainersVer2System system = _host.GetDeviceDescription()?.DeviceFamily as ContainersVer2System;
            if (system == null)
            {
                throw new InvalidOperationException();
            }

            // Uses the application version stored in the document and falls back to this
            // assembly's version when none is stored. Text that is not a valid version makes the
            // Version constructor throw.
            Version clientVersion = string.IsNullOrEmpty(drawingDocument.VersionApplication) ?
                Assembly.GetExecutingAssembly().GetName().Version :
                new Version(drawingDocument.VersionApplication);
            UpdateVariablesRetainService updateVariablesRetainService = new UpdateVariablesRetainService(clientVersion);
            CommandProcessor.IEventHandler visualizationHost = new VariableEventHandler(
                new ChangeVariableReferenceFromVisualization(variables, _eventAggregator, drawingDocument, updateVariablesRetainService),
                system.VisualizationContainerName);

            return visualizationHost;
        }

        public string PackVariablesToString(IEnumerable<IVariableDescriptor> variables)
        {
            List<IVariableDescriptor> variableList = variables.ToList();

            IEnumerable<IDocumentStoreModelProcessor> processors = new List<IDocumentStoreModelProcessor> { };
            // Packing uses a serializer with no visitors or processors and a repository created
            // just for this call.
            DocumentModelSerializer documentModelSerializer = new DocumentModelSerializer(
                Enumerable.Empty<IDocumentStoreModelVisitor>(),
                processors);

            DrawingDocumentRepository drawingDocumentRepository = new DrawingDocumentRepository(
                _deviceTargetRepository,
                _projectSettingsModelRepo,
                _variableUniqueIdModificatorSerializer,
                documentModelSerializer);
            // A blank document for the current device holds the packed variables. Descriptors that
            // are not BaseVariableInfo are left out of the document, but their ids still go into
            // the variable specification. The element specification gets no ids.
            DrawingDocument serializeDocument = new DrawingDocument.Builder<DrawingDocument>(_host.GetDeviceDescription()).GetResult();
            serializeDocument.ManagerInfoVariables.AddRange(variableList.OfType<BaseVariableInfo>());
            drawingDocumentRepository.StoreProject(
                serializeDocument,
                new CopingElementSpecification(Enumerable.Empty<Guid>()),
                new CopingVariableSpecification(variableList.Select(item => item.UniqueId)));

            return drawingDocumentRepository.Serialize();
        }

        public async Task<IEnumerable<IVariableDescriptor>> UnpackVariablesFromString(string variables)
        {
            IEnumerable<IDocumentStoreModelProcessor> processors = new List<IDocumentStoreModelProcessor> { };
            DocumentModelSerializer documentModelSerializer = new DocumentModelSerializer(
                Enumerable.Empty<IDocumentStoreModelVisitor>(),
                processors);
            // Unlike packing, unpacking uses newly created settings and id-modification
            // repositories instead of the injected ones.
            DrawingDocumentRepository drawingDocumentRepository = new DrawingDocumentRepository(
                _deviceTargetRepository,
                new ProjectSettingsModelRepository(),
                new VariableUniqueIdModificatorRepository(),
                documentModelSerializer);
            // Deserialize fills this repository before the document is loaded from it. The load
            // skips variable references, and the returned variables belong to that temporary
            // document.
            drawingDocumentRepository.Deserialize(variables);
            DynamicInOutProxy userProxy = new DynamicInOutProxy();
            var visualController = _host.View.Device;
            DrawingDocument document = await drawingDocumentRepository.LoadProjectDocumentWithoutVariableReferences(userProxy, visualController);
            return document.ManagerInfoVariables.GetVariables();
        }

        public ISurrogateSelector CreateVariableSurrogateSelector()
        {
            // One surrogate, bound to the project's variable source, is registered for four
            // variable types in every streaming context state. GetVariableSource throws if no
            // project document is open.
            StreamingContext context = new StreamingContext(StreamingContextStates.All);
            SurrogateSelector selector = new SurrogateSelector();
            VariableDescriptorSurrogate surrogate = new VariableDescriptorSurrogate(GetVariableSource());
            selector.AddSurrogate(typeof(StandardVariableInfo), context, surrogate);
            selector.AddSurrogate(typeof(NetworkVariableInfo), context, surrogate);
            selector.AddSurrogate(typeof(RemoteNetworkVariableInfo), context, surrogate);
            selector.AddSurrogate(typeof(ServiceVariableInfo), context, surrogate);

            return selector;
        }

        public void UpdateScreenGridSettings(bool isGridEnabled, int gridStep)
        {
            // Writes into the shared application configuration, and GetScreenGridSettings reads
            // the same object back.
            var screenGridConfig = ConfigApplication.Instance.ScreenGridSettingsConfig;
            screenGridConfig.IsGridEnabled = isGridEnabled;
            screenGridConfig.GridStep = gridStep;
        }

        public (bool isGridEnabled, int gridStep) GetScreenGridSettings()
        {
            var screenGridConfig = ConfigApplication.Instance.ScreenGridSettingsConfig;
            return (screenGridConfig.IsGridEnabled, screenGridConfig.GridStep);
        }

        private IEnumerable<CanSupportVariableValidator> CreateVariableValidators(DeviceDescription description)
        {
            // Validators are added for capabilities the device lacks, and three more are yielded
            // regardless of the device.
            if (!description.CanFloat)
            {
                yield return new CanSupportVariableValidator(new NotFloatVariableSpecification(), Resources.PasteFloatNotSupported);
            }

            // Retain counts as unsupported when there is no architecture or no storage of type
            // Retain. In that case non-retain variables and network variables are still accepted.
            if (description.Architecture == null
                || description.Architecture.StorageDescriptions.All(item => item.StorageType != StorageType.Retain))
            {
                yield return new CanSupportVariableValidator(
                    new OrSpecification<BaseVariableInfo>(new ISpecification<BaseVariableInfo>[]
                    {
                        NotRetainVariableSpecification.Instance,
                        new VariableOfTypeSpecification<NetworkVariableInfo>(),
                    }),
                    Resources.PasteRetainNotSupported);
            }

            // Remote network variables are rejected whatever the device, as is any variable
            // failing the same-slot or service-variable checks below.
            yield return new CanSupportVariableValidator(
                new NotSpecification<BaseVariableInfo>(new VariableOfTypeSpecification<RemoteNetworkVariableInfo>()),
                Resources.PasteErrorCannotCreateNewMasterVariables);
            // The placeholder in this message, and in the service-variable message below, is
            // filled with an empty string.
            yield return new CanSupportVariableValidator(
                new NetworkVariableOnSameSlotSpecification(_host),
                string.Format(Resources.PasteErrorSameSlotSlaveRequired, ""));
            yield return new CanSupportVariableValidator(
                new ServiceVariableNotSupportedSpecification(description),
                string.Format(Resources.PasteServiceVariablesNotSupported, ""));
        }
    }
}
