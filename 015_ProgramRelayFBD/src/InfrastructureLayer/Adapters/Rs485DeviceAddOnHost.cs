/*
 * Gives an add-on an RS-485 view of the host: a device lookup and the message and notification
 * calls, each forwarded unchanged to the FormPresenter kept by the base class.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
	internal sealed class Rs485DeviceAddOnHost : BaseAddOnHost, IRs485DeviceAddOnHost
	{
		public Rs485DeviceAddOnHost(FormPresenter mainPresenter) :
			base(mainPresenter)
		{
		}

		/// <summary>
		/// Takes the first device option whose Mode is Master; any later Master entries are
		/// ignored, and null comes back when there is none.
		/// </summary>
		public IRs485DeviceInfo GetDeviceInfo() => _mainPresenter.GetDeviceOptions<IRs485DeviceInfo>().FirstOrDefault(item => item.Mode == Rs485Mode.Master);

		public DialogResult ShowMessage(string content, MessageBoxButtons buttons, Image image, IWin32Window owner) => _mainPresenter.ShowMessage(content, buttons, image, owner);

		public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image) => _mainPresenter.ShowMessage(text, buttons, image);

		public void ShowNotification(string title, string message, Image image) => _mainPresenter.ShowNotification(title, message, image);

		public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner) => _mainPresenter.ShowErrorMessageWithDetails(exception, owner);
	}
}
