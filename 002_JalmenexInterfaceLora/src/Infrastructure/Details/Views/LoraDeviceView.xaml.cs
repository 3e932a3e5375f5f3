using System.Windows.Controls;

namespace Jalmenex.InterfaceLora.Infrastructure.Details.Views
{
    /// <summary>
    /// Parameters and variables of the LoRa device; its data context is a LoraDevicePresenter.
    /// </summary>
    public partial class LoraDeviceView : UserControl
    {
        public LoraDeviceView()
        {
            InitializeComponent();
        }
    }
}
