/*
 * Code-behind for a single numeric value dialog that filters typed text against a regex built from
 * the constructor pattern, and closes with a true result on Apply.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineDebugging;

public partial class NumericFbValueEditor
{
    private readonly Regex _inputRegex;
    
    public NumericFbValueEditor(string inputPattern)
    {
	    InitializeComponent();
	    _inputRegex = new Regex(inputPattern);
    }

    protected NumericFbValueEditor()
    {
	    _inputRegex = new Regex("");
    }
    
    private void ApplyClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
    
    private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
    {
	    // Text that matches is marked handled, so it never reaches the text box.
	    e.Handled = _inputRegex.IsMatch(e.Text);
    }
}
