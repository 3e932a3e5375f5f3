/*
 * Creates password-entry forms bound to one device. Each form gets its own PasswordFormPresenter
 * carrying the device, the message service and the error text shown when passwords do not match.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Properties;
using System;

namespace ProgramRelayFBD.PresentationLayer
{
	internal class DevicePasswordFactory : IDevicesPasswordFactory
	{
		private readonly Device _device;
		private readonly IShowingMessage _notifyService;

		public DevicePasswordFactory(Device device, IShowingMessage notifyService)
		{
			// Both dependencies are required and are checked when the factory is built.
			_device = device ?? throw new ArgumentNullException(nameof(device));
			_notifyService = notifyService ?? throw new ArgumentNullException(nameof(notifyService));
		}

		public IPasswordForm CreatePasswordMatchForm(string matchErrorMessage)
		{
			var form = new PasswordMatchForm(
				new PasswordFormPresenter(_device, _notifyService, matchErrorMessage))
			{ Text = Resources.PasswordEnterTitle };

			return form;
		}
	}
}
