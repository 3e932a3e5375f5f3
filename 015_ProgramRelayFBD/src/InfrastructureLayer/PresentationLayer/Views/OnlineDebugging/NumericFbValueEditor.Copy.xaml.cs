/*
 * Code-behind for a single numeric value dialog that rejects typed text matching a pattern
 * supplied by the caller.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineDebugging
{
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for NumericFbValueEditor.xaml
    /// </summary>
    public partial class NumericFbValueEditor
    {
        private readonly Regex _inputRegex;

        public NumericFbValueEditor(string inputPattern)
        {
            InitializeComponent();
            _inputRegex = new(inputPattern);
        }

#pragma warning disable S1144
        protected NumericFbValueEditor()
#pragma warning restore S1144
        {
            // Uses an empty pattern and loads no XAML content.
            _inputRegex = new(string.Empty);
        }

        private void ApplyClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            {
                // Text that matches the pattern is marked handled and never reaches the text box.
                e.Handled = _inputRegex.IsMatch(e.Text);
            }
        }
    }
}
