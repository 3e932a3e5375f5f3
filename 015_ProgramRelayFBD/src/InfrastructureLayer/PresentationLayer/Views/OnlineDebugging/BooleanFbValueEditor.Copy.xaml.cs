/*
 * Code-behind for a boolean value dialog whose Apply action sets DialogResult to true, closing a
 * window shown with ShowDialog.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineDebugging
{
    using System.Windows;
    using System.Windows.Interop;

    public partial class BooleanFbValueEditor
    {
        public BooleanFbValueEditor()
        {
            InitializeComponent();
        }

        private void ApplyClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
