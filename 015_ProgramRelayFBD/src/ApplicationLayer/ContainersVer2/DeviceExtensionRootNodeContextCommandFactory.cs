/*
 * Builds the context menu commands that add extension modules to a device tree node. Each target
 * given at construction becomes one command that shows the device's name and image. Clicking a
 * command asks the creation service to build the module under the owner node. During that call,
 * model-created events are routed to the handler. All commands are grouped under one root command,
 * or none is returned when there are no targets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	/// <summary>
	///		Создает команды для ветки устройства расширения.
	/// </summary>
	public class DeviceExtensionRootNodeContextCommandFactory
	{
		private readonly CreateDeviceExtensionService _service;
		private readonly IDeviceExtensionEventsHandler _handler;
		private readonly IShowingMessage _messenger;
		private readonly List<IDeviceTarget> _deviceExtensionTargets;

		public DeviceExtensionRootNodeContextCommandFactory(IShowingMessage messenger, CreateDeviceExtensionService service, IEnumerable<IDeviceTarget> targets, IDeviceExtensionEventsHandler eventsHandler)
		{
			_messenger = messenger;
			_service = service;
			// The targets are copied into a list once, so the menu reflects the targets known at
			// construction.
			_deviceExtensionTargets = targets.ToList();
			_handler = eventsHandler;
		}

		/// <summary>
		/// 	Создает команды добавления модулей расширения.
		/// </summary>
		public NCommand[] CreateDeviceModuleContextCommands(TreeNodeEx ownerNode)
		{
			List<NCommand> commands = new List<NCommand>();
			foreach (IDeviceTarget module in _deviceExtensionTargets)
			{
				DeviceDescription description = module.GetDeviceDescription();
				var command = new NCommand(new NCommandProperties { Text = description.Name });
				command.Properties.ImageInfo.Image = module.CreateDeviceImage();

				commands.Add(command);
				// Each handler captures its own module, because a C# foreach variable is new on
				// every pass.
				command.Click += (sender, args) =>
				{
					using IDisposable deviceSubscriber = DomainEvents.Register<DeviceExtensionModelCreatedEvent>(_handler.ExtensionModuleCreatedEventHandler);

					// The subscription made just above lives only for this handler body. The
					// handler therefore sees only creation events raised during this call, and the
					// subscription is disposed even when creation throws.
					try
					{
						_service.CreateDeviceExtensionModel(module, ownerNode);
					}
					catch (OverflowException e)
					{
						// Only OverflowException is turned into a user message; any other
						// exception leaves the handler.
						_messenger.ShowMessage(e.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
					}
				};
			}
			// With no targets, an empty array is returned, so no empty "add module" submenu
			// appears.
			if (commands.Count <= 0)
				return new NCommand[] { };

			NCommand rootCommand = new NCommand(new NCommandProperties { Text = Resources.AddExtensionModule });
			rootCommand.Commands.AddRange(commands.ToArray());

			return new[] { rootCommand };
		}
	}
}
