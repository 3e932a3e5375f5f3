using System.Windows.Controls;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.Simulation
{
    /// <summary>
    /// Interaction logic for WatchPanel.xaml
    /// </summary>
    public partial class WatchPanel
    {
        /// <summary>
        /// The grid's columns are generated from the properties of the bound items.
        /// </summary>
        public WatchPanel() => this.InitializeComponent();
    }
}
