/*
 * Code-behind for a boolean value dialog whose Apply button closes it with a true result.
 */
using System.Windows;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineDebugging;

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
