/*
 * Runs two form workflows: writing firmware to a device and showing device settings. The firmware
 * write uses the presenter's dead-device path or connected-device path, based on whether a
 * connected description exists and on the user's Yes/No/Cancel answer. Device settings are shown
 * while device discovery is paused, and discovery is restarted afterwards.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Runtime.CompilerServices;
using Microsoft.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Ninject;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using System.Windows.Forms;


// ReSharper disable CheckNamespace
namespace ProgramRelayFBD
{
	public partial class Form1
	{
		/// <summary>
		/// Начинает процедуру аппаратного обновления ПО устройства
		/// </summary>
		private async Task<bool> WriteFirmware()
		{
			// With no connected device description, firmware goes straight to the dead-device path
			// without asking the user.
			if (connectedDescription == null)
			{
				return await _presenter.WriteFirmwareToDeadDevice(device).WithAggregatedExceptions();
			}
			var answer = MessageBoxEx.Show(this,
				string.Format(Resources.String149, connectedDescription.Name, Resources.String176), Brand.Current.AppTitle,
				MessageBoxButtons.YesNoCancel, JalmenexSystemImages.Information);
			// Cancel returns false without writing; No writes as if to a dead device even though
			// one is connected.
			if (answer == DialogResult.Cancel)
			{
				return false;
			}
			if (answer == DialogResult.No)
			{
				return await _presenter.WriteFirmwareToDeadDevice(device).WithAggregatedExceptions();
			}
			// The presenter may invoke this callback to ask the user a question; it returns true
			// only when the user picks Yes.
			var writeResult = await _presenter.WriteFirmwareToConnectedDeviceAsync(device, connectedDescription,
				() => MessageBoxEx.Show(this, Resources.String253, Brand.Current.AppTitle, MessageBoxButtons.YesNo, JalmenexSystemImages.Information) == DialogResult.Yes).WithAggregatedExceptions();

			return writeResult;
		}

		/// <summary>
		/// Показывает настройки устройства на время остановки поиска устройств
		/// </summary>
		private async void OpenDeviceSettings()
		{
			await EndDiscoveringDevices();
			string errorMessage = null;
			// Only IOException, ArgumentException and TypeLoadException are caught here, and their
			// message is shown in an error box.
			try
			{
				_presenter.ShowDeviceSettings(this);
				propertyGrid.Refresh();
				SetNeedUpdateProgram();
			}
			catch (IOException ex)
			{
				errorMessage = ex.GetBaseException().Message;
			}
			catch (ArgumentException ex)
			{
				errorMessage = ex.GetBaseException().Message;
			}
			catch (TypeLoadException ex)
			{
				errorMessage = ex.Message;
			}
			if (!string.IsNullOrEmpty(errorMessage))
			{
				MessageBoxEx.Show(this, errorMessage, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error);
			}
			// Discovery restarts after the settings dialog, whether it succeeded or failed with
			// one of the caught exceptions.
			BeginDiscoveringDevices(null);
		}
	}
}
