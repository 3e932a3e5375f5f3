using System.Windows.Controls;
using System.Windows.Input;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.ViewModels;

namespace Jalmenex.InterfaceLora.Infrastructure.Details.Views
{
    /// <summary>
    /// Label, text box and warning of one <see cref="ValidatedParameterViewModel"/>.
    /// </summary>
    public partial class ValidatedParameterView : UserControl
    {
        public ValidatedParameterView()
        {
            InitializeComponent();
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Text the parameter's filter refuses never reaches the box.
            if (DataContext is ValidatedParameterViewModel parameter)
            {
                e.Handled = !parameter.IsInputAllowed(e.Text);
            }
        }
    }
}
