using System.Windows.Controls;

namespace Jalmenex.InterfaceLora.Infrastructure.Details.Views
{
    /// <summary>
    /// Network parameters of the LoRa interface; its data context is a NetworkParametersViewModel.
    /// </summary>
    public partial class NetworkParametersView : UserControl
    {
        public NetworkParametersView()
        {
            InitializeComponent();
        }
    }
}
