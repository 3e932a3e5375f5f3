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
            NameColumn.Header = Properties.Resources.VariableName;
            TypeColumn.Header = Properties.Resources.Type;
            RegisterColumn.Header = Properties.Resources.RegisterAddress;
            CommentColumn.Header = Properties.Resources.Comment;
            WriteOnChangeBox.Content = Properties.Resources.WriteOnChange;
        }
    }
}
