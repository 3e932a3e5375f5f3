using System.Windows;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    public partial class UpdateMessageWindow : BasePopupMessageView
    {
        /// <summary>
        /// Code-behind only loads the XAML; behaviour comes from BasePopupMessageView.
        /// </summary>
        public UpdateMessageWindow()
        {
            InitializeComponent();
        }
    }
}
