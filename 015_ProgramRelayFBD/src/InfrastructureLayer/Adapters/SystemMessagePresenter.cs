/*
 * Popup message presenter that turns hyperlink clicks in a system message into commands. It wires
 * the view model's HyperLinkCommand to NavigateToUrl, which runs the first supplied
 * HyperLinkCommand whose Link matches the clicked Uri.
 */
using CommunityToolkit.Mvvm.Input;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal class SystemMessagePresenter : BasePopupMessagePresenter
    {
        private readonly IEnumerable<HyperLinkCommand> _hyperLinkCommands;

        internal SystemMessagePresenter(
            IPopupMessageView view,
            SystemMessageViewModel viewModel,
            ITimer timer,
            TimeSpan messageTime,
            IEnumerable<HyperLinkCommand> hyperLinkCommands)
            : base(view, viewModel, timer, messageTime)
        {
            _hyperLinkCommands = hyperLinkCommands;

            viewModel.HyperLinkCommand = new RelayCommand<Uri?>(NavigateToUrl);
        }

        private void NavigateToUrl(Uri? uri)
        {
            if (uri == null)
            {
                return;
            }

            var url = uri.ToString();
            // Matching is exact string equality with Uri.ToString(), so Link must match the Uri's
            // normalized form. Unknown links do nothing.
            var foundCommand = _hyperLinkCommands.FirstOrDefault(item => item.Link == url);
            foundCommand?.Command.Execute();
        }
    }
}
