/*
 * Supplies the settings UI pieces for a ContainersVer2 device: interface modules come through a
 * proxy, and node containers come from a parameters module found with MEF. That module is searched
 * for in a directory by the name the device family gives and is loaded once, on first use. Callers
 * turn the containers into Nevron tree nodes with GetTreeNodes, which builds each container's
 * model children recursively. ModulesPath has to be set before the first CreateNodeContainers
 * enumeration, because the loaded module is cached after that.
 */
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay.Series200;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public class DeviceContainerComponentsProvider : IDeviceSettingComponentsProvider
    {
        private readonly IParametersContainerModuleHost _host;
        
        #pragma warning disable CS0649 // Полю "DeviceContainerComponentsProvider._lazyParametersViewModules" никогда не присваивается значение, поэтому оно всегда будет иметь значение, заданное по умолчанию null
        /// <summary>
        /// ComposeParts in Compose fills this field. It stays null until LoadModule runs.
        /// </summary>
        [ImportMany]
        private IEnumerable<Lazy<IModule, Jalmenex.ExternalInterfaces.Interfaces.IExportMetadata>> _lazyParametersViewModules;
        #pragma warning restore CS0649 // Полю "DeviceContainerComponentsProvider._lazyParametersViewModules" никогда не присваивается значение, поэтому оно всегда будет иметь значение, заданное по умолчанию null

        /// <summary>
        /// A null value here makes LoadModule scan the application's base directory. The setter
        /// cannot bring the value back to null once it is set.
        /// </summary>
        private string _modulesPath;
        private readonly Lazy<IModule> _loadedModule;
        private readonly InterfaceModulesProxy _interfaceModulesProxy;

        public string ModulesPath
        {
            get { return _modulesPath; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                _modulesPath = value;
            }
        }

        public DeviceContainerComponentsProvider(IParametersContainerModuleHost host, IModuleInterfaceHost moduleInterfaceHost)
        {
            _interfaceModulesProxy = new InterfaceModulesProxy(moduleInterfaceHost);
            _host = host ?? throw new ArgumentNullException(nameof(host));
            // The module is loaded on the first read of Value and then cached. With Lazy's default
            // thread-safe mode, an exception thrown by LoadModule is cached as well and is thrown
            // again on every later read.
            _loadedModule = new Lazy<IModule>(LoadModule);
        }

        public IEnumerable<IInterfaceModule> GetModuleInterfaces()
        {
            return _interfaceModulesProxy.GetModuleInterfaces();
        }

        public IEnumerable<IModule> GetExtensionDeviceModules()
        {
            // There are never any extension device modules, so this is always empty.
            yield break;
        }

        public IEnumerable<INodeContainer> CreateNodeContainers()
        {
            // The parameters module also has to act as the model factory. If it does not,
            // enumerating the result throws NotImplementInterfaceException.
            var factory = _loadedModule.Value as IModelFactory;

            if (factory == null)
            {
                throw new NotImplementInterfaceException<IModelFactory>();
            }

            var model = factory.CreateModel(-1);

            // Exactly one node container is produced, and it is bound to the host.
            yield return model.CreateNodeContainer(_host);
        }

        private IModule LoadModule()
        {
            ContainersVer2System registersSystem =
                    (ContainersVer2System)_host.GetDeviceDescription().DeviceFamily;

            // The DirectoryCatalog looks only at assemblies in that single directory.
            var catalog = new AggregateCatalog(new DirectoryCatalog(_modulesPath ?? AppDomain.CurrentDomain.BaseDirectory));

            // The container is disposed when the method returns, so the module instance is taken
            // out inside the using block.
            using (var container = new CompositionContainer(catalog))
            {
                Compose(container);

                // Names are compared without regard to case. SingleOrDefault throws
                // InvalidOperationException when two exports share the name, and it yields null
                // when none match.
                var parameterModule = _lazyParametersViewModules.SingleOrDefault(item => string.Equals(item.Metadata.ModuleName, registersSystem.ContainerParametersModuleName, StringComparison.OrdinalIgnoreCase));

                if (parameterModule == null)
                {
                    throw new System.DllNotFoundException(string.Format(Resources.ModuleNotFound, registersSystem.ContainerParametersModuleName));
                }

                return parameterModule.Value;
            }
        }

        /// <summary>
        /// Enumeration is deferred, so each root node is built and filled only when the caller
        /// iterates.
        /// </summary>
        public IEnumerable<NTreeNode> GetTreeNodes(IEnumerable<INodeContainer> nodeContainers)
        {
            foreach (var nodeContainer in nodeContainers)
            {
                var node = nodeContainer.GetTreeNode();

                CreateTreeNodes(node, nodeContainer.GetModelInfo().GetModelChildren(), _host);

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
        /// Every model's IsModified flag is reset while its node is built. A model with no
        /// container or no tree node is skipped together with all its children. Children are
        /// attached to a node before that node is added to its parent. The root is expanded even
        /// when nothing was added.
        /// </summary>
        private static void CreateTreeNodes(NTreeNode root, IEnumerable<IModelInfo> modelInfos, IModuleHost host)
        {
            foreach (var modelInfo in modelInfos)
            {
                modelInfo.IsModified = false;
                var nodeContainer = modelInfo.CreateNodeContainer(host);
                var node = nodeContainer == null ? null : nodeContainer.GetTreeNode();

                if (node == null) continue;

                CreateTreeNodes(node, modelInfo.GetModelChildren(), host);
                root.Nodes.Add(node);
            }

            root.Expand();
        }

        private void Compose(CompositionContainer compositionContainer)
        {
            // The host is exported before composing so that module imports of IModuleHost can be
            // resolved.
            compositionContainer.ComposeExportedValue<IModuleHost>(_host);

            try
            {
                compositionContainer.ComposeParts(this);
            }
            catch (CompositionException compositionException)
            {
                // The message is written to the console and then the exception is rethrown
                // unchanged.
                Console.WriteLine(compositionException.Message);
                throw;
            }
        }
    }
}
