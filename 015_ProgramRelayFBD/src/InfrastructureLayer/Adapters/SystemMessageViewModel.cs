/*
 * Popup message view model that adds a hyperlink command, assigned by SystemMessagePresenter, to
 * the base title, message and image.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal class SystemMessageViewModel : BasePopupMessageViewModel
    {
        public System.Windows.Input.ICommand? HyperLinkCommand { get; set; }

        internal SystemMessageViewModel(string title, string message, Image? statusImage)
            : base(title, message, statusImage)
        {
        }
    }
}
