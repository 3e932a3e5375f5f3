/*
 * Popup presenter for an update notice. It binds the view model's RunUpdateCommand to RunUpdate,
 * which asks IRunUpdateService to start the update for the given link with the owner window. When
 * the service reports success, the owner window is closed. A Win32Exception is shown as an
 * exclamation message in the status bar instead.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal class UpdateMessagePresenter : BasePopupMessagePresenter
    {
        private readonly IRunUpdateService _runUpdateService;
        private readonly IWindow _owner;
        private readonly IStatusBarOwner _statusBarOwner;

        internal UpdateMessagePresenter(
            IPopupMessageView view,
            UpdateMessageViewModel viewModel,
            ITimer timer,
            TimeSpan messageTime,
            IRunUpdateService runUpdateService,
            IWindow owner,
            IStatusBarOwner statusBarOwner)
            : base(view, viewModel, timer, messageTime)
        {
            _runUpdateService = runUpdateService ?? throw new ArgumentNullException(nameof(runUpdateService));
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            _statusBarOwner = statusBarOwner ?? throw new ArgumentNullException(nameof(statusBarOwner));

            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            viewModel.RunUpdateCommand = new RelayCommand<string>(RunUpdate);
        }

        private void RunUpdate(string link)
        {
            try
            {
                // The owner window is closed only when Run returns true. A false result leaves
                // everything open.
                if (_runUpdateService.Run(link, _owner))
                {
                    _owner.Window.Close();
                }
            }
            catch (Win32Exception)
            {
                _statusBarOwner.SetExclamationMessage(Resources.String332);
            }
        }
    }
}
