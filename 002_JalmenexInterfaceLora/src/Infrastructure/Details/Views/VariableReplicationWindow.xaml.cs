using System.Windows;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.Presenters;

namespace Jalmenex.InterfaceLora.Infrastructure.Details.Views
{
    /// <summary>
    /// Asks how many copies of a variable to make, how to number them and how far apart their
    /// registers lie.
    /// </summary>
    public partial class VariableReplicationWindow : Window
    {
        internal VariableReplicationWindow(VariableReplicationPresenter presenter)
        {
            InitializeComponent();
            DataContext = presenter;
            Title = Properties.Resources.VariableReplication;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
