using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer
{
	/// <summary>
	/// Checks the password typed into the password form against the device; a password that the
	/// device refuses is reported with the message given at construction.
	/// </summary>
	internal sealed class PasswordFormPresenter
	{
		private readonly Device _device;
		private readonly IShowingMessage _notifyService;
		private readonly string _matchErrorMessage;

		public PasswordFormPresenter(Device device, IShowingMessage notifyService, string matchErrorMessage)
		{
			_device = device ?? throw new ArgumentNullException(nameof(device));
			_notifyService = notifyService ?? throw new ArgumentNullException(nameof(notifyService));
			_matchErrorMessage = matchErrorMessage;
		}

		/// <summary>
		/// True when the device takes the password; otherwise the user is told why and false is
		/// returned, so the form stays open for another try.
		/// </summary>
		public async Task<bool> CheckPasswordAsync(string password, IWin32Window owner)
		{
			try
			{
				if (await _device.IsPasswordMatch(password, CancellationToken.None))
				{
					return true;
				}

				_notifyService.ShowMessage(_matchErrorMessage, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, owner);
			}
			catch (Exception ex) when (ex is not OperationCanceledException)
			{
				_notifyService.ShowErrorMessageWithDetails(ex, owner);
			}

			return false;
		}
	}
}
