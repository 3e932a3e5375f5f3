using System.Windows.Controls;

namespace Jalmenex.InterfaceLora.Infrastructure.Details.Views
{
    /// <summary>
    /// Title shown above the parameters of a node.
    /// </summary>
    public partial class ParametersDescriptionView : UserControl
    {
        public ParametersDescriptionView(string title)
        {
            InitializeComponent();
            DataContext = title;
        }
    }
}
