/*
 * Builds the settings tree for a device. LoadModules finds view modules through MEF in a directory
 * and pairs each with the host it needs, and each module's model becomes a node container. When
 * the device has extension slots and extension targets, a root node for device extensions is
 * added, backed by services that create, remove and swap extensions. Those services share one
 * dictionary that maps extension node containers to their models. CreateModuleModelTreeNode fills
 * that dictionary, and the create service is given this provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class DeviceContainerComponentsProvider : IDeviceSettingComponentsProvider, IDeviceExtensionComponentsProvider
    {
        /// <summary>
        /// Module names are matched case-insensitively against the ModuleName metadata of exported
        /// modules.
        /// </summary>
        private const string PasswordModuleName = "PasswordView";
        private const string DateTimeModuleName = "RealTimeClockView";

        private readonly IParametersContainerModuleHost _parametersContainerModuleHost;
        /// <summary>
        /// Shared by the swap, remove and tree-node comparer services; CreateModuleModelTreeNode
        /// adds one entry per call, and Add throws if a container is already a key.
        /// </summary>
        private readonly Dictionary<INodeContainer, IDeviceModuleModelInfo> _deviceExtensionDictionary =
            new Dictionary<INodeContainer, IDeviceModuleModelInfo>();
        private readonly IPasswordConteinerHost _passwordContainerHost;
        private readonly IDateTimeContainerHost _dateTimeContainerHost;

        /// <summary>
        /// Left null until Compose runs ComposeParts, so LoadModule can only read it after
        /// composition.
        /// </summary>
        [ImportMany] private IEnumerable<Lazy<IModule, IExportMetadata>> _lazyParametersViewModules;

        private string _modulesPath;

        public string ModulesPath
        {
            get => _modulesPath;
            // Null is rejected here, but the field starts null, in which case LoadModules scans
            // the application base directory instead.
            set => _modulesPath = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>
        /// The Lazy caches the iterator object, not its results, so each enumeration of Value runs
        /// LoadModules again with a fresh catalog and composition.
        /// </summary>
        private readonly Lazy<IEnumerable<(IModule module, IModuleHost host)>> _lazyLoadedModules;
        private readonly InterfaceModulesProxy _interfaceModulesProxy;
        private readonly FormPresenter _formPresenter;
        private readonly IContainerInstanceNameGenerator _containerInstanceNameGenerator;
        private readonly IContainerInstanceParameterPathGenerator _containerInstanceParameterPathGenerator;
        private CreateDeviceExtensionService _createExtensionService;
        private readonly IParameterContainerHostFactory _parameterContainerHostFactory;

        public DeviceContainerComponentsProvider(
            IPasswordConteinerHost passwordContainerHost,
            IModuleInterfaceHost moduleInterfaceHost, FormPresenter presenter,
            IParameterContainerHostFactory parameterContainerHostFactory, IDateTimeContainerHost dateTimeContainerHost)
        {
            _interfaceModulesProxy = new InterfaceModulesProxy(moduleInterfaceHost);
            _parameterContainerHostFactory = parameterContainerHostFactory ?? throw new ArgumentNullException(nameof(parameterContainerHostFactory));
            _passwordContainerHost = passwordContainerHost ?? throw new ArgumentNullException(nameof(passwordContainerHost));
            _dateTimeContainerHost = dateTimeContainerHost ?? throw new ArgumentNullException(nameof(dateTimeContainerHost));
            _lazyLoadedModules = new Lazy<IEnumerable<(IModule module, IModuleHost host)>>(LoadModules);
            _formPresenter = presenter;
            _containerInstanceNameGenerator =
                new ContainerInstanceNameGenerator(_formPresenter);
            _containerInstanceParameterPathGenerator = new ContainerInstanceParameterPathGenerator(_formPresenter);
            // First throws InvalidOperationException if DeviceAdjustmentOptions holds no
            // IDeviceInstance.
            var deviceInstance = _formPresenter.DeviceAdjustmentOptions.OfType<IDeviceInstance>().First();
            // The device's own parameter host gets new generator instances rather than the ones
            // stored in the fields above.
            _parametersContainerModuleHost =
                _parameterContainerHostFactory.CreateParameterContainerHost(presenter.GetDeviceDescription(),
                    new ContainerInstanceNameGenerator(_formPresenter),
                    new ContainerInstanceParameterPathGenerator(_formPresenter), deviceInstance);
        }

        public IEnumerable<IInterfaceModule> GetModuleInterfaces()
        {
            return _interfaceModulesProxy.GetModuleInterfaces();
        }

        /// <summary>
        /// Lazily yields one container per loaded module, then the extension root if supported.
        /// Extension services are only built once enumeration passes the modules.
        /// </summary>
        public IEnumerable<INodeContainer> CreateNodeContainers()
        {
            foreach (var (module, host) in _lazyLoadedModules.Value)
            {
                // Every loaded module must be a model factory; one that is not stops enumeration
                // with an exception.
                if (!(module is IModelFactory moduleModel))
                    throw new NotImplementInterfaceException<IModelFactory>();

                var model = moduleModel.CreateModel(-1);
                yield return model.CreateNodeContainer(host);
            }

            var deviceDescription = _formPresenter.GetDeviceDescription();
            if (!DeviceExtensionsAreSupported(deviceDescription))
                yield break;

            var deviceExtensionEventsHandler = _formPresenter.GetDeviceExtensionEventsHandler();
            // Must run before the root is built, because the root's command factory takes
            // _createExtensionService.
            CreateExtensionServices(deviceDescription, deviceExtensionEventsHandler);

            var deviceExtensionTargets = _formPresenter.GetDeviceExtensionTargets().ToList();
            var deviceExtensionModels = _formPresenter.DeviceModulesOptions.OfType<DeviceExtensionModel>().ToList();

            var deviceExtensionRoot = new DeviceExtensionRootNodeContainer(
                new DeviceExtensionRootNodeContextCommandFactory(_formPresenter, _createExtensionService,
                    deviceExtensionTargets, deviceExtensionEventsHandler));

            // Extension models already in the presenter's options become child nodes of the
            // extension root.
            _createExtensionService.CreateModelNodes(deviceExtensionModels, deviceExtensionRoot.GetTreeNode());
            yield return deviceExtensionRoot;
        }

        private bool DeviceExtensionsAreSupported(DeviceDescription deviceDescription)
        {
            // Both must hold; two slots but no extension targets gives false.
            return deviceDescription.ExtensionSlotCount > 0 && _formPresenter.GetDeviceExtensionTargets().Any();
        }

        /// <summary>
        /// Each call replaces _createExtensionService with a new set of services, all sharing
        /// _deviceExtensionDictionary.
        /// </summary>
        private void CreateExtensionServices(DeviceDescription deviceDescription,
            IDeviceExtensionEventsHandler deviceExtensionEventsHandler)
        {
            var swapDeviceExtensionSlotsService = new SwapDeviceExtensionSlotsService(_deviceExtensionDictionary);
            var findFreeExtensionSlotService = new FindFreeExtensionSlotService(
                deviceDescription, _formPresenter.DeviceModulesOptions.OfType<IDeviceModuleModelInfo>());
            var deviceExtensionNodeContextCommandsFactory = new DeviceExtensionNodeContextCommandsFactory(
                new DeviceExtensionTreeNodeComparer(_deviceExtensionDictionary), deviceExtensionEventsHandler,
                new RemoveDeviceExtensionService(_deviceExtensionDictionary), _formPresenter);
            _createExtensionService = new CreateDeviceExtensionService(
                findFreeExtensionSlotService, swapDeviceExtensionSlotsService, this,
                deviceExtensionNodeContextCommandsFactory);
        }

        private IEnumerable<(IModule, IModuleHost)> LoadModules()
        {
            var deviceDescription = _parametersContainerModuleHost.GetDeviceDescription();
            // Throws InvalidCastException if the device family is not a ContainersVer2System.
            var deviceSettings = (ContainersVer2System)deviceDescription.DeviceFamily;
            // Catalog and container are disposed when enumeration finishes or the enumerator is
            // disposed, after every module below has been instantiated.
            using (var catalog = new AggregateCatalog(
                new DirectoryCatalog(_modulesPath ?? AppDomain.CurrentDomain.BaseDirectory)
                ))
            using (var compositionContainer = new CompositionContainer(catalog))
            {
                // Must come before LoadModule, which reads _lazyParametersViewModules filled by
                // this composition.
                Compose(compositionContainer);

                // Yields two entries, or three when the device can set time, in this order.
                yield return LoadModule(_parametersContainerModuleHost, deviceSettings.ContainerParametersModuleName);
                yield return LoadModule(_passwordContainerHost, PasswordModuleName);

                if (deviceDescription.CanSetTime)
                    yield return LoadModule(_dateTimeContainerHost, DateTimeModuleName);
            }
        }

        private (IModule, IModuleHost) LoadModule(IModuleHost host, string moduleName)
        {
            // SingleOrDefault throws if two exports share a name differing only in case.
            var lazyModule =
                _lazyParametersViewModules.SingleOrDefault(item => string.Equals(item.Metadata.ModuleName, moduleName,
                    StringComparison.OrdinalIgnoreCase));
            // A missing module raises DllNotFoundException with the formatted resource message;
            // otherwise Value creates the module while the composition container is still alive.
            return lazyModule == null ? throw new System.DllNotFoundException(string.Format(Resources.ModuleNotFound, moduleName)) : (lazyModule.Value, host);
        }

        public IEnumerable<NTreeNode> GetTreeNodes(IEnumerable<INodeContainer> nodeContainers)
        {
            // ToList evaluates the input once, when enumeration starts. Containers without model
            // info are returned without children.
            foreach (var nodeContainer in nodeContainers.ToList())
            {
                var node = nodeContainer.GetTreeNode();
                var modelInfo = nodeContainer.GetModelInfo();
                if (modelInfo != null)
                    CreateTreeNodes(node, modelInfo.GetModelChildren(), _parametersContainerModuleHost);
                yield return node;
            }
        }

        public void CreateDefaultComponents()
        {
            foreach (var moduleInterface in GetModuleInterfaces())
            {
                moduleInterface.CreateDefaultInterface();
            }
        }

        /// <summary>
        /// Depth-first: each child's subtree is built before the child is attached, and every level
        /// is expanded. A child whose container or tree node is null is skipped together with its
        /// subtree.
        /// </summary>
        private static void CreateTreeNodes(NTreeNode root, IEnumerable<IModelInfo> modelInfos, IModuleHost host)
        {
            foreach (var childModel in modelInfos)
            {
                // Every visited model is marked unmodified as its node is built.
                childModel.IsModified = false;
                var childNode = childModel.CreateNodeContainer(host)?.GetTreeNode();
                if (childNode != null)
                {
                    CreateTreeNodes(childNode, childModel.GetModelChildren(), host);
                    root.Nodes.Add(childNode);
                }
            }
            root.Expand();
        }

        private void Compose(CompositionContainer compositionContainer)
        {
            // These three hosts are exported so that modules importing them can be composed.
            compositionContainer.ComposeExportedValue(_parametersContainerModuleHost);
            compositionContainer.ComposeExportedValue(_passwordContainerHost);
            compositionContainer.ComposeExportedValue(_dateTimeContainerHost);

            try
            {
                compositionContainer.ComposeParts(this);
            }
            catch (CompositionException compositionException)
            {
                Console.WriteLine(compositionException.Message);
                // The message is written to the console and the exception is rethrown unchanged.
                throw;
            }
        }

        public NTreeNode CreateModuleModelTreeNode(IDeviceModuleModelInfo moduleModel)
        {
            // Only DeviceExtensionModel is accepted; anything else throws with the parameter name
            // as the message.
            if (!(moduleModel is DeviceExtensionModel deviceExtensionModel))
                throw new InvalidOperationException(nameof(moduleModel));

            // Each extension gets its own parameter host, built from the extension's description
            // with the model itself as the instance.
            var childModelParameterHost = _parameterContainerHostFactory.CreateParameterContainerHost(
                deviceExtensionModel.DeviceExtensionDescription, _containerInstanceNameGenerator,
                _containerInstanceParameterPathGenerator, deviceExtensionModel);
            var childModel = CreateContainerParameterModelInfo();
            var childNodeContainer = childModel.CreateNodeContainer(childModelParameterHost);
            // Registered before the subtree is built, so the remove, swap and comparer services
            // can map this container back to its model.
            _deviceExtensionDictionary.Add(childNodeContainer, deviceExtensionModel);
            var nodeContainer = childNodeContainer.GetTreeNode();
            CreateTreeNodes(nodeContainer, childModel.GetModelChildren(), childModelParameterHost);

            return nodeContainer;
        }

        private IModelInfo CreateContainerParameterModelInfo()
        {
            // Single enumerates the whole module sequence, which reloads the modules, and throws
            // unless exactly one entry has a parameters container host.
            if (!(_lazyLoadedModules.Value.Single(item => item.host is IParametersContainerModuleHost).module is
                IModelFactory rootModel))
                throw new InvalidOperationException(nameof(_lazyLoadedModules));

            // Uses index 0, whereas CreateNodeContainers creates its models with -1.
            return rootModel.CreateModel(0);
        }
    }
}
