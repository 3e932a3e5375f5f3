/*
 * Builds the device-settings tree for a relay project. It finds parameter-view plug-ins through
 * MEF in the InputOutputModules directory and turns each one into a node container. It can also
 * add a device-extension root and, when the device family has a master Modbus container, a master
 * Modbus subtree. Plug-ins are loaded once, on first use of _lazyLoadedModules, by composing this
 * object so the ImportMany list is filled before modules are picked by name. CreateNodeContainers
 * must be fully enumerated before GetTreeNodes runs the stored insert command. Modules that can
 * remove event registrations are collected while loading and released by DisposeModules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using CommandProcessor;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Containers;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.DeviceSettings
{
    /// <summary>
    /// Acts both as the source of the settings tree and as the provider handed to
    /// CreateDeviceExtensionService, so extension nodes are built through CreateModuleModelTreeNode
    /// here.
    /// </summary>
    public class DeviceContainerComponentsProvider : IDeviceSettingComponentsProvider, IDeviceExtensionComponentsProvider, IEventHandlerSubscriber
    {
        private const string PasswordModuleName = "PasswordView";
        private const string DateTimeModuleName = "RealTimeClockView";
        /// <summary>
        /// Relative directory scanned by the DirectoryCatalog, so it is resolved against the
        /// process working directory.
        /// </summary>
        private const string InOutModulePath = "InputOutputModules";
        private const string EthernetModuleName = "EthernetView";

        private readonly IParametersContainerModuleHost _parametersContainerModuleHost;
        private readonly IPasswordConteinerHost _passwordContainerHost;
        private readonly IDateTimeContainerHost _dateTimeContainerHost;
        private readonly ISelectVariableFromContainersService _selectVariableFromContainersService;
        private readonly IRemoteSlaveDevicesComponent _remoteVariablesComponent;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUpdateRemoteVariableService _updateRemoteVariableService;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IRemoteSlaveDeviceRepository _remoteSlaveDeviceRepo;
        private readonly ISynchronizeWithVariableManagerService _synchronizeWithVariableManager;
        private readonly IRemoteVariableModelRepository _remoteVariableModelRepo;
        private readonly IEthernetModuleHost _ethernetModuleHost;
        private readonly FormPresenter _formPresenter;
        private readonly IGenerateContainerNameService _containerInstanceNameGenerator;
        private readonly IGenerateContainerParameterPathService _containerInstanceParameterPathGenerator;
        private readonly IParameterContainerHostFactory _parameterContainerHostFactory;
        /// <summary>
        /// Each loaded module is paired with the host its node containers are created under and
        /// with its export metadata, which carries the module name used for lookups.
        /// </summary>
        private readonly Lazy<List<(IModule, IModuleHost, IExportMetadata)>> _lazyLoadedModules;
        private readonly IReformatDeviceTemplatesService _reformatDeviceTemplatesService;
        private readonly IAddSlaveDeviceFromTemplateService _addSlaveDeviceFromTemplateService;

        /// <summary>
        /// Filled by ComposeParts in Compose; it stays unset until the lazy module list is first
        /// read.
        /// </summary>
        [ImportMany]
        private List<Lazy<IModule, IExportMetadata>> _lazyParametersViewModules;

        /// <summary>
        /// Starts as the Empty command and is replaced only when a master Modbus container is
        /// found, so GetTreeNodes can always execute it.
        /// </summary>
        private ICommand<ICollection<NTreeNode>> _insertMasterModbusNodeCommand;
        /// <summary>
        /// Collected in LoadModule and walked by DisposeModules.
        /// </summary>
        private readonly List<IEventRegistrationRemover> _eventRegistrationRemovers;

        internal DeviceContainerComponentsProvider(IPasswordConteinerHost passwordContainerHost,
            FormPresenter presenter,
            IParameterContainerHostFactory parameterContainerHostFactory,
            IDateTimeContainerHost dateTimeContainerHost,
            ISelectVariableFromContainersService selectVariableFromContainersService,
            IRemoteSlaveDevicesComponent remoteVariablesComponent,
            IEventAggregator eventAggregator,
            IUpdateRemoteVariableService updateRemoteVariableService,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IRemoteSlaveDeviceRepository remoteSlaveDeviceRepo,
            ISynchronizeWithVariableManagerService synchronizeWithVariableManager,
            IRemoteVariableModelRepository remoteVariableModelRepo,
            IReformatDeviceTemplatesService reformatDeviceTemplatesService,
            IAddSlaveDeviceFromTemplateService addSlaveDeviceFromTemplateService)
        {
            // Only this argument and the next three are null-checked; the other dependencies are
            // stored as given.
            _parameterContainerHostFactory = parameterContainerHostFactory ??
                                             throw new ArgumentNullException(nameof(parameterContainerHostFactory));
            // Deferred so MEF composition and the directory scan run only on first use, after the
            // parameters host below exists, since LoadModules reads its device description.
            _lazyLoadedModules = new Lazy<List<(IModule, IModuleHost, IExportMetadata)>>(() => LoadModules().ToList());
            _passwordContainerHost = passwordContainerHost ?? throw new ArgumentNullException(nameof(passwordContainerHost));
            _dateTimeContainerHost = dateTimeContainerHost ?? throw new ArgumentNullException(nameof(dateTimeContainerHost));
            _selectVariableFromContainersService = selectVariableFromContainersService ??
                                                   throw new ArgumentNullException(nameof(selectVariableFromContainersService));
            _remoteVariablesComponent = remoteVariablesComponent;
            _eventAggregator = eventAggregator;
            _updateRemoteVariableService = updateRemoteVariableService;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _remoteSlaveDeviceRepo = remoteSlaveDeviceRepo;
            _synchronizeWithVariableManager = synchronizeWithVariableManager;
            _remoteVariableModelRepo = remoteVariableModelRepo;
            _reformatDeviceTemplatesService = reformatDeviceTemplatesService;
            _addSlaveDeviceFromTemplateService = addSlaveDeviceFromTemplateService;
            _formPresenter = presenter;
            _containerInstanceNameGenerator = new GenerateContainerInstanceNameService(projectSettingsModelRepo);
            _containerInstanceParameterPathGenerator = new GenerateContainerParameterPathService(projectSettingsModelRepo);
            // The presenter is dereferenced here, so a null presenter fails at construction with a
            // NullReferenceException rather than an ArgumentNullException.
            _parametersContainerModuleHost =
                _parameterContainerHostFactory.CreateParameterContainerHost(presenter.GetDeviceDescription(),
                    _containerInstanceNameGenerator,
                    _containerInstanceParameterPathGenerator,
                    selectVariableFromContainersService);
            _insertMasterModbusNodeCommand = ActionCommand<ICollection<NTreeNode>>.Empty;
            _eventRegistrationRemovers = new List<IEventRegistrationRemover>();
        }

        /// <summary>
        /// Iterator: the handler is registered only when the caller enumerates, and the yielded
        /// IDisposable undoes that registration.
        /// </summary>
        public IEnumerable<IDisposable> RegisterEventHandlers()
        {
            yield return _eventAggregator.RegisterHandler(new RemoteVariableEventsHandler(_updateRemoteVariableService));
        }

        /// <summary>
        /// Yields a fresh InterfacesModule on every call, so each enumeration works on a new
        /// instance.
        /// </summary>
        public IEnumerable<IInterfaceModule> GetModuleInterfaces()
        {
            yield return new InterfacesModule(_formPresenter);
        }

        public IEnumerable<INodeContainer> CreateNodeContainers()
        {
            // Single throws unless the presenter reports exactly one DeviceModel.
            var mainDevice = _formPresenter.GetDeviceOptions<DeviceModel>().Single();
            foreach (var (module, host, _) in _lazyLoadedModules.Value)
            {
                // Every loaded module must be a model factory; any other module aborts the
                // enumeration.
                if (!(module is IModelFactory factory))
                {
                    throw new NotImplementInterfaceException<IModelFactory>();
                }

                // Builds the model for the main device and asks it for a node container under the
                // host it was loaded with; a null container is skipped.
                var nodeContainer = factory.CreateModel(new DeviceInstanceInfo(mainDevice.UniqueId, -1)).CreateNodeContainer(host);
                if (nodeContainer != null)
                {
                    yield return nodeContainer;
                }
            }

            var deviceDescription = _formPresenter.GetDeviceDescription();
            // For example, a device with ExtensionSlotCount 0 gets no extension root even when
            // extension targets exist.
            if (DeviceExtensionsAreSupported(deviceDescription))
            {
                yield return CreateDeviceExtensionRootNodeContainer(deviceDescription);
            }

            // The master Modbus subtree is not yielded; it is prepared here and attached later by
            // the command that GetTreeNodes runs.
            if (deviceDescription.DeviceFamily.ContainerDescriptions.Any(item => MasterModbusContainerSpecification.Instance.IsSatisfied(item)))
            {
                var masterModbusModule = MasterModbusModuleLoader.LoadMainModule();
                var document = _formPresenter.View.GetProjectDocument();
                // The same removed-event handler and variable manager are shared by the variable
                // and slave-device removal services, so both report removals the same way.
                var removedEventHandler =
                    new RemoteVariableModelRemovedEventHandler(document.ManagerInfoVariables);
                var removeVariableService = new RemoveVariableService(_remoteSlaveDeviceRepo,
                    _synchronizeWithVariableManager,
                    _remoteVariableModelRepo,
                    removedEventHandler,
                    ShowVariableReferencesService.Instance,
                    document.ManagerInfoVariables);
                var removeSlaveDeviceService = new RemoveSlaveDeviceService(document.ManagerInfoVariables,
                    _remoteSlaveDeviceRepo,
                    _synchronizeWithVariableManager,
                    _remoteVariableModelRepo,
                    removedEventHandler);

                masterModbusModule.Initialize(new MasterModbusHost(deviceDescription,
                    _formPresenter,
                    _selectVariableFromContainersService,
                    _remoteVariablesComponent,
                    _eventAggregator,
                    _updateRemoteVariableService,
                    removeVariableService,
                    removeSlaveDeviceService,
                    _reformatDeviceTemplatesService,
                    _addSlaveDeviceFromTemplateService));

                var masterNodeContainer = masterModbusModule.CreateNodeContainer();
                // Captures masterNodeContainer so the master node can be added after the other
                // tree nodes exist. This assignment happens only when the iterator is enumerated
                // to this point.
                _insertMasterModbusNodeCommand = new ActionCommand<ICollection<NTreeNode>>(treeNodes =>
                {
                    // The master node always goes under the first top-level tree node; an empty
                    // list throws.
                    var treeNodeList = treeNodes.FirstOrDefault() ?? throw new InvalidOperationException();
                    treeNodeList.Nodes.Add(masterNodeContainer.GetTreeNode());

                });
            }
        }

        public IEnumerable<NTreeNode> GetTreeNodes(IEnumerable<INodeContainer> nodeContainers)
        {
            // ToList forces a lazy CreateNodeContainers sequence to run completely, which sets
            // _insertMasterModbusNodeCommand before it is executed below.
            var treeNodes = nodeContainers.ToList()
                .Select(item =>
                {
                    var node = item.GetTreeNode();
                    // A container with no model info gets no children instead of failing.
                    CreateTreeNodes(node, item.GetModelInfo()?.GetModelChildren() ?? Enumerable.Empty<IModelInfo>(), _parametersContainerModuleHost);
                    return node;
                })
                .ToList();
            _insertMasterModbusNodeCommand.Execute(treeNodes);

            return treeNodes;
        }

        /// <summary>
        /// Because GetModuleInterfaces yields new objects, each call creates default interfaces on
        /// fresh InterfacesModule instances.
        /// </summary>
        public void CreateDefaultComponents()
        {
            foreach (var moduleInterface in GetModuleInterfaces())
            {
                moduleInterface.CreateDefaultInterface();
            }
        }

        public void DisposeModules()
        {
            // Only modules that implemented IEventRegistrationRemover when loaded are in this
            // list; nothing happens if the modules were never loaded.
            _eventRegistrationRemovers.ForEach(item => item.RemoveRegistration());
        }

        public NTreeNode CreateModuleModelTreeNode(IDeviceModuleModelInfo moduleModel)
        {
            // Only DeviceExtensionModel is supported, since its UniqueId keys the container
            // parameter model.
            if (!(moduleModel is DeviceExtensionModel deviceExtensionModel))
            {
                throw new InvalidOperationException(nameof(moduleModel));
            }

            var containerParameterModelInfo = CreateContainerParameterModelInfo(deviceExtensionModel.UniqueId);
            INodeContainer nodeContainer = containerParameterModelInfo.CreateNodeContainer(_parametersContainerModuleHost);
            // Records which extension model the node container stands for. The swap service,
            // tree-node comparer and context commands read this same dictionary.
            _deviceExtensionDictionary.Add(nodeContainer, deviceExtensionModel);
            var treeNode = nodeContainer.GetTreeNode();
            // Builds the extension's parameter children under its own node using the shared
            // parameters host.
            CreateTreeNodes(treeNode, containerParameterModelInfo.GetModelChildren(), _parametersContainerModuleHost);
            return treeNode;
        }

        private IModelInfo CreateContainerParameterModelInfo(Guid deviceInstanceUId)
        {
            // Matched case-sensitively here, while LoadModule matches names ignoring case. Single
            // throws unless exactly one loaded module has this name.
            var modelFactory = _lazyLoadedModules.Value
                .Single(item => item.Item3.ModuleName.Equals("ContainerParametersView", StringComparison.InvariantCulture)).Item1 as IModelFactory;
            // A module with that name that is not an IModelFactory yields null through the as
            // cast.
            if (modelFactory == null)
            {
                throw new InvalidOperationException(nameof(_lazyLoadedModules));
            }

            return modelFactory.CreateModel(new DeviceInstanceInfo(deviceInstanceUId, 0));
        }

        private INodeContainer CreateDeviceExtensionRootNodeContainer(DeviceDescription deviceDescription)
        {
            // The services and the root context commands share one events handler and one target
            // list, read once here.
            IDeviceExtensionEventsHandler deviceExtensionEventsHandler = _formPresenter.GetDeviceExtensionEventsHandler();
            CreateDeviceExtensionService createDeviceExtensionService = CreateExtensionServices(deviceDescription, deviceExtensionEventsHandler);
            var targetsList = _formPresenter.GetDeviceExtensionTargets().ToList();
            var models = _projectSettingsModelRepo.GetDeviceExtensionModels().Cast<DeviceExtensionModel>().ToList();
            var deviceExtensionRootNodeContainer = new DeviceExtensionRootNodeContainer(new DeviceExtensionRootNodeContextCommandFactory
                (_formPresenter, createDeviceExtensionService, targetsList));
            // Restores nodes for extension models already stored in the project under the new
            // root's tree node.
            createDeviceExtensionService.CreateModelNodes(models, deviceExtensionRootNodeContainer.GetTreeNode());
            return deviceExtensionRootNodeContainer;
        }

        private IEnumerable<(IModule, IModuleHost, IExportMetadata)> LoadModules()
        {
            var deviceDescription = _parametersContainerModuleHost.GetDeviceDescription();
            // Throws InvalidCastException if the device family is not a ContainersVer2System.
            var containersVer2System = (ContainersVer2System)deviceDescription.DeviceFamily;
            // The container lives only while this iterator runs. Reading _lazyLoadedModules.Value
            // drains it with ToList, and the using block then disposes the container.
            using (var compositionContainer = new CompositionContainer(new AggregateCatalog(new DirectoryCatalog(InOutModulePath))))
            {
                // Must run before any LoadModule call, because it fills
                // _lazyParametersViewModules.
                Compose(compositionContainer);
                yield return LoadModule(_parametersContainerModuleHost, containersVer2System.ContainerParametersModuleName);
                yield return LoadModule(_passwordContainerHost, PasswordModuleName);
                // The date-time module is loaded only for devices that can set time, so the list
                // has three or four entries in this order.
                if (deviceDescription.CanSetTime)
                {
                    yield return LoadModule(_dateTimeContainerHost, DateTimeModuleName);
                }
                yield return LoadModule(_parametersContainerModuleHost, EthernetModuleName);
            }
        }

        private (IModule, IModuleHost, IExportMetadata) LoadModule(IModuleHost host, string moduleName)
        {
            // SingleOrDefault throws if two exports share a name, for example "PasswordView" and
            // "passwordview", since case is ignored.
            var lazyModule = _lazyParametersViewModules.SingleOrDefault(item => string.Equals(item.Metadata.ModuleName, moduleName, StringComparison.OrdinalIgnoreCase));
            if (lazyModule == null)
            {
                // A missing plug-in is reported with the module name inserted into the localized
                // message.
                throw new DllNotFoundException(string.Format(Resources.ModuleNotFound, moduleName));
            }

            // Value is read while the composition container is still open, which creates the
            // module instance before LoadModules disposes the container.
            if (lazyModule.Value is IEventRegistrationRemover eventRegistrationRemover)
            {
                _eventRegistrationRemovers.Add(eventRegistrationRemover);
            }

            return (lazyModule.Value, host, lazyModule.Metadata);
        }

        /// <summary>
        /// One dictionary shared by every extension service and by CreateModuleModelTreeNode;
        /// entries are added here and not removed in this class.
        /// </summary>
        private readonly Dictionary<INodeContainer, IDeviceModuleModelInfo> _deviceExtensionDictionary = new Dictionary<INodeContainer, IDeviceModuleModelInfo>();

        private bool DeviceExtensionsAreSupported(DeviceDescription deviceDescription)
        {
            // Both conditions are needed: a slot count above zero and at least one extension
            // target.
            return deviceDescription.ExtensionSlotCount > 0u && _formPresenter.GetDeviceExtensionTargets().Any();
        }

        private CreateDeviceExtensionService CreateExtensionServices(DeviceDescription deviceDescription, IDeviceExtensionEventsHandler deviceExtensionEventsHandler)
        {
            // The swap service, the comparer and the context command factory all get the same
            // dictionary, so node-to-model lookups stay consistent across them.
            var swapDeviceExtensionSlotsService = new SwapDeviceExtensionSlotsService(_deviceExtensionDictionary);
            // The free-slot search gets the stored extension models to test against the device's
            // slots.
            var findFreeExtensionSlotService = new FindFreeExtensionSlotService(deviceDescription, _projectSettingsModelRepo.GetDeviceExtensionModels());
            var deviceExtensionNodeContextCommandsFactory = new DeviceExtensionNodeContextCommandsFactory(new DeviceExtensionTreeNodeComparer(_deviceExtensionDictionary)
                , deviceExtensionEventsHandler, new RemoveDeviceExtensionService(), _formPresenter, _deviceExtensionDictionary);
            return new CreateDeviceExtensionService(findFreeExtensionSlotService, swapDeviceExtensionSlotsService, this,
                deviceExtensionNodeContextCommandsFactory, _projectSettingsModelRepo);
        }

        private static void CreateTreeNodes(NTreeNode root, IEnumerable<IModelInfo> modelInfos, IModuleHost host)
        {
            // Materialized once so the count check and the loop do not enumerate the source twice.
            var equipmentUnitParameterModels = modelInfos.ToList();
            // An empty list returns early, so a leaf root is left unexpanded.
            if (equipmentUnitParameterModels.Count == 0)
            {
                return;
            }

            foreach (var parameter in equipmentUnitParameterModels)
            {
                // Clears the modified flag on every model placed in the tree, so building the tree
                // does not mark parameters as changed.
                parameter.IsModified = false;
                // Models without a node container are skipped together with their children.
                var node = parameter.CreateNodeContainer(host)?.GetTreeNode();
                if (node != null)
                {
                    // Depth-first: children are attached to a node before that node is added to
                    // its parent.
                    CreateTreeNodes(node, parameter.GetModelChildren(), host);
                    root.Nodes.Add(node);
                }
            }

            // Expands the root once it has at least one model, even if every model was skipped.
            root.Expand();
        }

        private void Compose(CompositionContainer compositionContainer)
        {
            // Each host is exported into the container so plug-in imports of these types can be
            // satisfied during ComposeParts.
            AttributedModelServices.ComposeExportedValue(compositionContainer, _parametersContainerModuleHost);
            AttributedModelServices.ComposeExportedValue(compositionContainer, _passwordContainerHost);
            AttributedModelServices.ComposeExportedValue(compositionContainer, _dateTimeContainerHost);
            AttributedModelServices.ComposeExportedValue(compositionContainer, _ethernetModuleHost);
            AttributedModelServices.ComposeExportedValue(compositionContainer, _eventAggregator);
            try
            {
                // Fills this object's imports, chiefly the ImportMany module list, from the
                // catalog and the exported values above.
                AttributedModelServices.ComposeParts(compositionContainer, this);
            }
            catch (CompositionException compositionException)
            {
                Console.WriteLine(compositionException.Message);
                // The message is written to the console and the exception is rethrown with its
                // stack intact, so loading still fails.
                throw;
            }
        }
    }
}
