/*
 * Builds the device-settings tree from the project settings models. It creates node containers for
 * device interfaces, for extension modules (only when the device family supports them), for device
 * adjustments and for dynamic inputs and outputs. It then turns such containers into tree nodes
 * and fills them recursively with one node per model info. Model infos are split into interface,
 * adjustment and extension-module groups by the interfaces they implement. The interface and
 * module proxies and the host adapter are built once in the constructor and shared by the
 * containers and by tree building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Helper;
using Jalmenex.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.ApplicationLayer
{
	public class DefaultComponentsProvider : IDeviceSettingComponentsProvider
	{
        private readonly FormPresenter _mainPresenter;
	    private readonly IModuleHost _inOutModuleHost;
	    private readonly AddOnsInstallerFacade _factoryFacade;
	    private readonly IModuleInterfaceHost _moduleInterfaceHost;
	    private readonly InterfaceModulesProxy _interfaceModulesProxy;
        private readonly DeviceModulesProxy _deviceModulesProxy;
	    private readonly DeviceModulesHostAdapter _deviceModulesHost;
	    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        internal DefaultComponentsProvider(FormPresenter mainPresenter, IModuleHost inOutModuleHost,
            IModuleInterfaceHost moduleInterfaceHost, DeviceSettingsPresenter deviceSettingsPresenter, 
            AddOnsInstallerFacade factoryFacade, IEnumerable<DeviceDescription> moduleDescriptions,
            IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _mainPresenter = mainPresenter;
            _inOutModuleHost = inOutModuleHost;
            _factoryFacade = factoryFacade;
            _moduleInterfaceHost = moduleInterfaceHost;
            _interfaceModulesProxy = new InterfaceModulesProxy(_moduleInterfaceHost);
            _deviceModulesProxy = new DeviceModulesProxy();
            // The adapter keeps the module descriptions and the node comparer. Later it sorts the
            // module nodes and reports the device family that decides whether a modules container
            // is created.
            _deviceModulesHost = new DeviceModulesHostAdapter(mainPresenter, deviceSettingsPresenter, DeviceModulesTreeNodeComparer.Instance, moduleDescriptions);
        }
        
        public IEnumerable<IInterfaceModule> GetModuleInterfaces()
        {
            return _interfaceModulesProxy.GetModuleInterfaces();
        }

	    public IEnumerable<IModule> GetExtensionDeviceModules()
	    {
            // Extension modules are read through the proxy bound to the host adapter, not to the
            // in/out module host.
            return _deviceModulesProxy.GetDeviceModules(_deviceModulesHost);
        }
        
		/// <summary>
		/// This is a lazy iterator: nothing runs until the caller enumerates it. Nodes come out in
		/// a fixed order (adjustments, interfaces, modules, dynamic inputs, dynamic outputs),
		/// whatever order the containers arrive in.
		/// </summary>
		private IEnumerable<NTreeNode> CreateTreeNodes(IEnumerable<INodeContainer> nodeContainers,
																FormPresenter mainPresenter)
		{
			// The list is taken once so a lazy source such as CreateNodeContainers is enumerated a
			// single time. Otherwise each OfType lookup would restart it and build new container
			// instances.
			var containersList = nodeContainers.ToList();

            var treeNode = GetTreeNode<DeviceAdjustmentContainer>(containersList);

			if (treeNode != null)
			{
				CreateTreeNodes(treeNode, GetDeviceAdjustmentOptions(), _deviceModulesHost);

				// The adjustments node is returned only if at least one model produced a child
				// node. Otherwise it is dropped.
				if (treeNode.Nodes.Count > 0)
					yield return treeNode;
				
			}
			var deviceInterfaceContainer =
				containersList.OfType<DeviceInterfacesContainer>().FirstOrDefault();
			
			if (deviceInterfaceContainer != null)
			{
				var nodeDeviceInterfaceContainer = deviceInterfaceContainer.GetTreeNode();
				deviceInterfaceContainer.IsModified = false;

				CreateTreeNodes(nodeDeviceInterfaceContainer,
					GetDeviceInterfacesOptions(), _moduleInterfaceHost);

				yield return nodeDeviceInterfaceContainer;

				// This runs only when the caller resumes enumeration past the yielded interfaces
				// node. If enumeration stops at that node, the container is never attached to
				// events.
				deviceInterfaceContainer.AttachToEvents();
			}
			
			var deviceModulesContainer = containersList.OfType<Series200.DeviceModulesContainer>().FirstOrDefault();

			if (deviceModulesContainer != null)
			{
                var nodeDeviceModulesContainer = deviceModulesContainer.GetTreeNode();
                if (nodeDeviceModulesContainer != null)
                {
                    deviceModulesContainer.IsModified = false;
                    // Extension models come from the repository's own query, not from filtering
                    // GetAll as the interface and adjustment groups do.
                    CreateTreeNodes(nodeDeviceModulesContainer,
                        _projectSettingsModelRepo.GetDeviceExtensionModels(), _deviceModulesHost);

                    // Children are sorted with the comparer given to the host adapter, after all
                    // of them have been added.
                    _deviceModulesHost.Sort(nodeDeviceModulesContainer.Nodes);

                    yield return nodeDeviceModulesContainer;
                }

                // The container is attached to events even when it returned no tree node.
                deviceModulesContainer.AttachToEvents();
            }

		    var nodeDynamicInputs = GetTreeNode<DynamicInputsContainer>(containersList);

		    if (nodeDynamicInputs != null)
		        yield return nodeDynamicInputs;

		    var nodeDynamicOutputs = GetTreeNode<DynamicOutputsContainer>(containersList);

		    if (nodeDynamicOutputs != null)
		        yield return nodeDynamicOutputs;

        }
        
		/// <summary>
		/// Each enumeration creates fresh containers. The dynamic inputs and outputs are built
		/// before anything is yielded, so the same two instances go to the modules container and
		/// are also yielded last.
		/// </summary>
		public IEnumerable<INodeContainer> CreateNodeContainers()
		{
		    var projectDocument = _mainPresenter.View.GetProjectDocument();

		    var dynamicInputs = new DynamicInputsContainer(projectDocument, 
                GetDeviceAdjustmentOptions(), _inOutModuleHost);

		    var dynamicOutputs = new DynamicOutputsContainer(projectDocument, _inOutModuleHost);

            yield return new DeviceInterfacesContainer(_interfaceModulesProxy, _moduleInterfaceHost);
            // If the device family does not support modules, the modules container is skipped. The
            // dynamic inputs and outputs are still yielded.
            if (_deviceModulesHost.GetDeviceDescription().DeviceFamily.IsSupportedModules)
            {
                yield return new Series200.DeviceModulesContainer(_deviceModulesProxy, _factoryFacade,
                    new INodeContainer[] { dynamicInputs, dynamicOutputs }, _deviceModulesHost);
            }
			yield return new DeviceAdjustmentContainer();

            yield return dynamicInputs;
            yield return dynamicOutputs;
		}

        public IEnumerable<NTreeNode> GetTreeNodes(IEnumerable<INodeContainer> nodeContainers)
        {
            return CreateTreeNodes(nodeContainers, _mainPresenter);
        }

	    /// <summary>
	    /// Every interface module reported by the proxy is asked to create its default interface.
	    /// </summary>
	    public void CreateDefaultComponents()
	    {
	        var interfaceModules = GetModuleInterfaces();
	        foreach (var deviceInterface in interfaceModules)
	        {
	            deviceInterface.CreateDefaultInterface();
	        }
	    }

	    public void DisposeModules()
	    {
	    }

	    /// <summary>
	    /// Interface models of the project settings: those that speak Modbus through a slot.
	    /// </summary>
	    private IEnumerable<IModelInfo> GetDeviceInterfacesOptions()
	    {
	        return _projectSettingsModelRepo.GetAll().Where(item => item is IModbusProtocolInterfaceInfo);
	    }

	    /// <summary>
	    /// The settings of the device itself: every project setting that is neither an interface
	    /// nor an extension module.
	    /// </summary>
	    private IEnumerable<IModelInfo> GetDeviceAdjustmentOptions()
	    {
	        return _projectSettingsModelRepo.GetAll().Where(item => item is not IModbusProtocolInterfaceInfo && item is not IDeviceModuleModelInfo);
	    }

        private static NTreeNode GetTreeNode<T>(IEnumerable<INodeContainer> nodeContainers) where T:INodeContainer
	    {
	        var treeNode = nodeContainers.OfType<T>().FirstOrDefault();
	        // Returns null when the sequence holds no container of type T.
	        return treeNode == null ? null : treeNode.GetTreeNode();
	    }
        
        /// <summary>
        /// The method works depth first. Each model info has IsModified cleared, then builds a
        /// container through the host. A null container or a null node skips that info together
        /// with its children. Children are attached to a node before the node joins the root, and
        /// the root is expanded even when no models are given.
        /// </summary>
        private static void CreateTreeNodes(NTreeNode root, IEnumerable<IModelInfo> modelInfos, IModuleHost host)
        {
            foreach (var info in modelInfos)
            {
                info.IsModified = false;
                var node = info.CreateNodeContainer(host)?.GetTreeNode();

                if (node != null)
                {
                    CreateTreeNodes(node, info.GetModelChildren(), host);
                    root.Nodes.Add(node);
                }
            }
            root.Expand();
        }

	}
}
