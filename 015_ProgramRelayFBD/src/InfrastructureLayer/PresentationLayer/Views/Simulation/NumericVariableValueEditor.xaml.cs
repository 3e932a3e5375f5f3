/*
 * Code-behind for a single numeric value dialog. The caller's regex pattern screens typed text,
 * and Apply closes the dialog with a true result.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.Simulation;

/// <summary>
/// Numeric value editor window
/// </summary>
public partial class NumericVariableValueEditor

{
    #region Properties

    private readonly Regex _inputRegex;

    #endregion


    #region Methods

    public NumericVariableValueEditor(string inputPattern)
    {
        InitializeComponent();

        _inputRegex = new(inputPattern);
    }

    public NumericVariableValueEditor() => InitializeComponent();

    private void ApplyClick(object sender, RoutedEventArgs e) => DialogResult = true;

    /// <summary>
    /// Text that matches the pattern is marked handled and so rejected, which means the pattern
    /// lists what is disallowed.
    /// </summary>
    private void NumberValidationTextBox(object sender, TextCompositionEventArgs e) => e.Handled = _inputRegex.IsMatch(e.Text);

    #endregion
}
