/*
 * Builds the context-menu commands for one device-extension tree node: two commands that move its
 * slot through the swap service and one that removes the module. Each Click registers the events
 * handler for the relevant domain events only while the click runs. It then makes the change and
 * reports failures through the messenger. The method is an iterator, so each enumeration creates
 * new commands bound to the same node and swap service.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DomainTemplates;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;
using Events = ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	public sealed class DeviceExtensionNodeContextCommandsFactory
	{
		private readonly NLightUIItemComparer _comparer;
		private readonly IDeviceExtensionEventsHandler _handler;
		private readonly RemoveDeviceExtensionService _removeDeviceExtensionService;
		private readonly IShowingMessage _messenger;
		private readonly IDictionary<INodeContainer, IDeviceModuleModelInfo> _deviceExtensionsModelsDictionary;

		public DeviceExtensionNodeContextCommandsFactory(NLightUIItemComparer comparer, IDeviceExtensionEventsHandler eventsHandler, RemoveDeviceExtensionService removeDeviceExtensionService, IShowingMessage messenger, IDictionary<INodeContainer, IDeviceModuleModelInfo> deviceExtensionsModelsDictionary)
		{
			_comparer = comparer;
			_handler = eventsHandler;
			_removeDeviceExtensionService = removeDeviceExtensionService;
			_messenger = messenger;
			_deviceExtensionsModelsDictionary = deviceExtensionsModelsDictionary;
		}

		public IEnumerable<NCommand> CreateDeviceExtensionNodeContextComands(NTreeNode node, SwapDeviceExtensionSlotsService swapSlotService)
		{
			var upSlotCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.MoveDown,
				ImageInfo = { Image = Resources.ArrowDown }
			});

			// Enabled is asked of the swap service every time the UI queries state, so it follows
			// the node's current slot.
			upSlotCommand.QueryUIState += (sender, args) => upSlotCommand.Enabled = swapSlotService.CanUpSlotDeviceExtension(node);
			upSlotCommand.Click += (sender, args) =>
			{
				// RegisterHandler returns a disposable, and the using block ties the subscription
				// to this click only; after disposal, slot-change events no longer reach the
				// handler through this command.
				using (DomainEvents.RegisterHandler<Events.DeviceExtensionSlotChangedEvent>(_handler.ExtensionModuleSlotChangedEventHandler))
				{
					try
					{
						// After the swap, the node's siblings are re-sorted with the injected
						// comparer so the tree order follows the new slots. A node whose parent is
						// not an NTreeNode skips the sort.
						swapSlotService.UpSlotDeviceExtension(node);
						(node.Parent as NTreeNode)?.Nodes.Sort(_comparer, false);
					}
					catch (InvalidOperationException e)
					{
						// Only InvalidOperationException is caught and shown with the exclamation
						// icon; other exceptions leave the Click handler.
						_messenger.ShowMessage(e.Message, icon: JalmenexSystemImages.Exclamation);
					}
				}
			};

			yield return upSlotCommand;

			var downSlotCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.MoveUp,
				ImageInfo = { Image = Resources.ArrowUp }
			});

			downSlotCommand.QueryUIState += (sender, args) => downSlotCommand.Enabled = swapSlotService.CanDownSlotDeviceExtension(node);
			downSlotCommand.Click += (sender, args) =>
			{
				using (DomainEvents.RegisterHandler<Events.DeviceExtensionSlotChangedEvent>(_handler.ExtensionModuleSlotChangedEventHandler))
				{
					try
					{
						swapSlotService.DownSlotDeviceExtension(node);
						(node.Parent as NTreeNode)?.Nodes.Sort(_comparer, false);
					}
					catch (InvalidOperationException e)
					{
						_messenger.ShowMessage(e.Message, icon: JalmenexSystemImages.Exclamation);
					}
				}
			};

			yield return downSlotCommand;

			var removeNCommand = new NCommand(new NCommandProperties
			{
				Text = Resources.RemoveModule,
				ImageInfo = { Image = Resources.Delete_16 },
				BeginGroup = true
			});

			removeNCommand.Click += (sender, args) =>
			{
				// Both handlers stay registered for the whole removal, covering the removal itself
				// and the slot moves of the later siblings.
				using (DomainEvents.RegisterHandler<Events.DeviceExtensionModelRemovingEvent>(_handler.ExtensionModuleRemovingEventHandler))
				using (DomainEvents.RegisterHandler<Events.DeviceExtensionSlotChangedEvent>(_handler.ExtensionModuleSlotChangedEventHandler))
				{
					try
					{
						// Siblings the comparer ranks after this node are collected before
						// RemoveFromTree runs, so the list reflects the order at the moment of
						// removal. Each of them is then passed to DownSlotDeviceExtension in the
						// order found.
						var greaterNodes = (node.Parent as NTreeNode).Nodes.OfType<TreeNodeEx>().Where(item => _comparer.Compare(item, node) > 0).ToList();
						_removeDeviceExtensionService.RemoveFromTree(node, _deviceExtensionsModelsDictionary);
						foreach (var greaterNode in greaterNodes)
							swapSlotService.DownSlotDeviceExtension(greaterNode);
					}
					catch (Exception e)
					{
						// Unlike the move commands, every exception type is caught here and shown
						// with the error icon. Changes made before the failure are not undone.
						_messenger.ShowMessage(e.Message, icon: JalmenexSystemImages.Error);
					}
				}
			};

			yield return removeNCommand;
		}
	}
}
