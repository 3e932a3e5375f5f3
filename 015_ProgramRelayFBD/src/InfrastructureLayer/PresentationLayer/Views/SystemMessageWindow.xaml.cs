using System.Windows;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    public partial class SystemMessageWindow : BasePopupMessageView
    {
        /// <summary>
        /// Code-behind only loads the XAML; behaviour comes from BasePopupMessageView.
        /// </summary>
        public SystemMessageWindow()
        {
            InitializeComponent();
        }
    }
}
