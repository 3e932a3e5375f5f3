/*
 * Holds the fixed title, message and status image a popup displays, plus a close command that the
 * presenter assigns after construction.
 */
using System.Drawing;
using MVP;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal class BasePopupMessageViewModel : BaseViewModel
    {
        public string Title { get; }

        public string Message { get; }

        public Image StatusImage { get; }

        public System.Windows.Input.ICommand CloseWindowCommand { get; set; }

        internal BasePopupMessageViewModel(string title, string message, Image statusImage)
        {
            Title = title;
            Message = message;
            StatusImage = statusImage;
        }
    }
}
