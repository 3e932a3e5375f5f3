/*
 * View model for the update popup. It carries a fixed Link beside the base title, message and
 * image, plus the RunUpdateCommand that UpdateMessagePresenter assigns.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal class UpdateMessageViewModel : BasePopupMessageViewModel
    {
        public string Link { get; }

        public System.Windows.Input.ICommand? RunUpdateCommand { get; set; }

        internal UpdateMessageViewModel(string title, string message, Image? statusImage, string link)
            : base(title, message, statusImage)
        {
            Link = link;
        }
    }
}
