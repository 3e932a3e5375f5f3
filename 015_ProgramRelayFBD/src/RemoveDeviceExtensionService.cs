/*
 * Removes a device extension from the tree view and its input and output elements from the diagram
 * document. RemoveFromTree raises a removing event for the model before dropping its dictionary
 * entry and tree node. RemoveFromProject refuses to delete while any element of the module still
 * has a connected port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD
{
	public sealed class RemoveDeviceExtensionService : IRemoveDeviceExtensionService
	{
		public void RemoveFromTree(NTreeNode node, IDictionary<INodeContainer, IDeviceModuleModelInfo> deviceExtensionsModelsDictionary)
		{
			TreeNodeEx extensionNode = node as TreeNodeEx;
			if (extensionNode == null)
			{
				// Only TreeNodeEx nodes carry the ParamsContainer used as the dictionary key.
				throw new InvalidOperationException("node");
			}
			NLightUIItem parentItem = node.Parent;
			if (parentItem == null)
			{
				throw new InvalidOperationException();
			}
			NTreeNode parentNode = (NTreeNode)parentItem;
			INodeContainer paramsContainer = extensionNode.ParamsContainer;
			// The event is raised while the entry is still in the dictionary; the indexer throws
			// KeyNotFoundException for an unknown container, and the cast assumes a
			// DeviceExtensionModel.
			DomainEvents.Raise<DeviceExtensionModelRemovingEvent>(new DeviceExtensionModelRemovingEvent((DeviceExtensionModel)deviceExtensionsModelsDictionary[paramsContainer]));
			deviceExtensionsModelsDictionary.Remove(paramsContainer);
			parentNode.Nodes.Remove(node);
			node.Dispose();
		}

		public bool RemoveFromProject(IDeviceModuleModelInfo moduleInfo, DrawingDocument projectDocument)
		{
			List<Guid> list = Enumerable.ToList<Guid>(Enumerable.Concat<Guid>(moduleInfo.InputIdentificators, moduleInfo.OutputIdentificators));
			NNodeList nodesToDelete = new NNodeList();
			bool succeeded = true;
			// Ids not found in the active layer are dropped by OfType, so only elements present on
			// the scheme are checked and deleted.
			foreach (Element element in Enumerable.OfType<Element>(from id in list
			select projectDocument.ActiveLayer.GetChildFromUniqueId(id)))
			{
				// Every connected element is selected, not just the first, so all blocking
				// elements are marked before returning false.
				if (element.IsPortConnectedAtLeastOne())
				{
					element.Select(true);
					succeeded = false;
				}
				nodesToDelete.Add(element);
			}
			if (!succeeded)
			{
				return false;
			}
			// The history manager is paused for the unprotect, delete and resize steps and resumed
			// afterwards, whether or not the delete succeeded.
			INService service = projectDocument.GetServiceOfType(typeof(HistoryManager));
			service.Pause();
			// Protection is cleared before the batch delete runs its CanDelete check.
			new NBatchAction(projectDocument, nodesToDelete).ChangeProtection(new NAbilities(0), false);
			NBatchDelete batchDelete = new NBatchDelete(projectDocument, new NNodeList(nodesToDelete));
			bool deleted = batchDelete.CanDelete(false) && batchDelete.Delete(false).Succeeded;
			if (deleted)
			{
				projectDocument.SizeToContent(new NSizeF(20f, 100f), new NMargins(0f));
			}
			service.Resume();
			// False means connected ports were found or the batch delete failed; a module with no
			// elements left on the scheme counts as removed.
			return deleted || nodesToDelete.Count == 0;
		}
	}
}
