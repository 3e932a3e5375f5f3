/*
 * Supplies a device's default settings components: interface modules, extension device modules,
 * the node containers of the settings tree, and the root tree nodes built from those containers.
 * The constructor wraps the hosts and presenters it receives in proxies and a host adapter, which
 * the later calls reuse. CreateNodeContainers makes the containers, and GetTreeNodes turns such a
 * sequence into root nodes filled from the presenter's option lists. Both are lazy iterators, so
 * containers and nodes are created, and their side effects run, only as the caller enumerates
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay.Series200;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Presenters;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.DomainLayer.Factories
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

		/// <summary>
		/// The device-modules host adapter is built once with a shared comparer, so the module
		/// nodes can be sorted later with that comparer.
		/// </summary>
		internal DefaultComponentsProvider(FormPresenter mainPresenter, IModuleHost inOutModuleHost, IModuleInterfaceHost moduleInterfaceHost, DeviceSettingsPresenter deviceSettingsPresenter, AddOnsInstallerFacade factoryFacade)
		{
			this._mainPresenter = mainPresenter;
			this._inOutModuleHost = inOutModuleHost;
			this._factoryFacade = factoryFacade;
			this._moduleInterfaceHost = moduleInterfaceHost;
			this._interfaceModulesProxy = new InterfaceModulesProxy(_moduleInterfaceHost);
			this._deviceModulesProxy = new DeviceModulesProxy();
			this._deviceModulesHost = new DeviceModulesHostAdapter(mainPresenter, deviceSettingsPresenter, DeviceModulesTreeNodeComparer.Instance);
		}

		public IEnumerable<IInterfaceModule> GetModuleInterfaces()
		{
			return _interfaceModulesProxy.GetModuleInterfaces();
		}

		public IEnumerable<IModule> GetExtensionDeviceModules()
		{
			return _deviceModulesProxy.GetDeviceModules(_deviceModulesHost);
		}

		/// <summary>
		/// Roots come out in a fixed order: adjustment, interfaces, modules, dynamic inputs,
		/// dynamic outputs. Only the first container of each type counts, and a type missing from
		/// the input is skipped. The input is copied to a list once, so the repeated type lookups
		/// do not enumerate the caller's sequence again.
		/// </summary>
		private IEnumerable<NTreeNode> CreateTreeNodes(IEnumerable<INodeContainer> nodeContainers, FormPresenter mainPresenter)
		{
			var containers = nodeContainers.ToList();

			var node = GetTreeNode<DeviceAdjustmentContainer>(containers);
			if (node != null)
			{
				CreateTreeNodes(node, mainPresenter.DeviceAdjustmentOptions, this._deviceModulesHost);
				// The adjustment node is returned only when at least one model produced a child
				// node under it.
				if (node.Nodes.Count > 0)
				{
					yield return node;
				}
			}

			var devInterfaces = containers.OfType<DeviceInterfacesContainer>().FirstOrDefault();
			if (devInterfaces != null)
			{
				var interfacesNode = devInterfaces.GetTreeNode();

				// The modified flag is cleared and the children are added before the container is
				// attached to events. Because attaching follows the yield, it runs only when the
				// caller asks for the next element.
				devInterfaces.IsModified = false;
				CreateTreeNodes(interfacesNode, mainPresenter.DeviceInterfacesOptions, _moduleInterfaceHost);
				yield return interfacesNode;
				devInterfaces.AttachToEvents();
			}

			var devModules = containers.OfType<DeviceModulesContainer>().FirstOrDefault();
			if (devModules != null)
			{
				var deviceModules = devModules.GetTreeNode();
				if (deviceModules != null)
				{
					devModules.IsModified = false;
					CreateTreeNodes(deviceModules, mainPresenter.DeviceModulesOptions, this._deviceModulesHost);
					// Sorting happens after all module nodes have been added, using the adapter's
					// comparer.
					this._deviceModulesHost.Sort(deviceModules.Nodes);
					yield return deviceModules;
				}
				// The modules container is attached to events even when it produced no tree node.
				devModules.AttachToEvents();
			}

			var dynamicInputsNode = GetTreeNode<DynamicInputsContainer>(containers);
			if (dynamicInputsNode != null)
			{
				yield return dynamicInputsNode;
			}

			var dynamicOutputsNode = GetTreeNode<DynamicOutputsContainer>(containers);
			if (dynamicOutputsNode != null)
			{
				yield return dynamicOutputsNode;
			}
		}

		/// <summary>
		/// Dynamic inputs and outputs are created first because the same instances are handed to
		/// the modules container and are also yielded at the end. The caller and that container
		/// therefore share them.
		/// </summary>
		public IEnumerable<INodeContainer> CreateNodeContainers()
		{
			var document = this._mainPresenter.View.GetProjectDocument();

			var dynamicInputs = new DynamicInputsContainer(document, _mainPresenter.DeviceAdjustmentOptions, this._inOutModuleHost);
			var dynamicOutputs = new DynamicOutputsContainer(document, this._inOutModuleHost);

			yield return new DeviceInterfacesContainer(this._interfaceModulesProxy, this._moduleInterfaceHost);

			yield return new DeviceModulesContainer(_deviceModulesProxy, _factoryFacade, new INodeContainer[] { dynamicInputs, dynamicOutputs }, this._deviceModulesHost);

			var deviceSettings = new DeviceAdjustmentContainer();
			yield return deviceSettings;

			yield return dynamicInputs;

			yield return dynamicOutputs;
		}

		public IEnumerable<NTreeNode> GetTreeNodes(IEnumerable<INodeContainer> nodeContainers)
		{
			return CreateTreeNodes(nodeContainers, this._mainPresenter);
		}

		public void CreateDefaultComponents()
		{
			var moduleInterfaces = GetModuleInterfaces();
			foreach (var moduleInterface in moduleInterfaces)
			{
				moduleInterface.CreateDefaultInterface();
			}
		}

		/// <summary>
		/// Returns null when the sequence holds no container of type T.
		/// </summary>
		private static NTreeNode GetTreeNode<T>(IEnumerable<INodeContainer> nodeContainers)
			where T : INodeContainer
		{
			var container = nodeContainers.OfType<T>().FirstOrDefault();
			return container == null ? null : container.GetTreeNode();
		}

		/// <summary>
		/// Recursive and depth-first. Each model's flag is cleared, a node is made from its
		/// container using the same host, and the model's children are added beneath that node
		/// before it is appended to root. A model with no container or no node is skipped together
		/// with its children. Every root is expanded, including one left empty.
		/// </summary>
		private static void CreateTreeNodes(NTreeNode root, IEnumerable<IModelInfo> modelInfos, IModuleHost host)
		{
			foreach (var item in modelInfos)
			{
				item.IsModified = false;
				var treeNode = item.CreateNodeContainer(host)?.GetTreeNode();
				if (treeNode != null)
				{
					CreateTreeNodes(treeNode, item.GetModelChildren(), host);
					root.Nodes.Add(treeNode);
				}
			}
			root.Expand();
		}
	}
}
