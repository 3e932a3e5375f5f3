/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup and which adds
 * no behaviour of its own.
 */
using System.Windows.Controls;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    /// <summary>
    /// Interaction logic for AutosaveSettingsPage.xaml
    /// </summary>
    public partial class AutosaveSettingsPage : UserControl
    {
        public AutosaveSettingsPage()
        {
            InitializeComponent();
        }
    }
}
