/*
 * Filters keystrokes and tracks edit state for a text box inside a numeric array row. Attaching
 * subscribes to text-input and focus events on the box, and detaching removes the same three
 * handlers. The InputPattern dependency property is compiled into a Regex whenever it changes.
 * Each typed chunk that matches the pattern is swallowed, except when the row edits a float value.
 * Gaining focus sets the row view model's IsEditing flag and losing focus clears it.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Behavior
{
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.Xaml.Behaviors;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;

    public sealed class ArrayValueTextBoxBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty InputPatternProperty =
            DependencyProperty.Register(nameof(InputPattern), typeof(string), typeof(ArrayValueTextBoxBehavior), new PropertyMetadata(string.Empty, OnInputPatternChanged));

        private Regex _inputRegex = new Regex(string.Empty);

        public string InputPattern
        {
            get => (string)GetValue(InputPatternProperty);
            set => SetValue(InputPatternProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewTextInput += OnPreviewTextInput;
            AssociatedObject.GotKeyboardFocus += OnGotKeyboardFocus;
            AssociatedObject.LostKeyboardFocus += OnLostKeyboardFocus;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewTextInput -= OnPreviewTextInput;
            AssociatedObject.GotKeyboardFocus -= OnGotKeyboardFocus;
            AssociatedObject.LostKeyboardFocus -= OnLostKeyboardFocus;

            base.OnDetaching();
        }

        private static void OnInputPatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ArrayValueTextBoxBehavior behavior)
            {
                return;
            }

            // A null new value is turned into an empty pattern, so the field always holds a
            // compiled Regex.
            behavior._inputRegex = new(e.NewValue as string ?? string.Empty);
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Float rows bypass the pattern entirely, so any typed text reaches the box.
            if (AssociatedObject.DataContext is NumericArrayRowViewModel rowViewModel && rowViewModel.ValueEditorViewModel is FloatFbValueViewModel)
            {
                return;
            }

            // Handled is true when the text matches, which stops it from being inserted, so the
            // pattern describes what to reject rather than what to allow.
            e.Handled = _inputRegex.IsMatch(e.Text);
        }

        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (AssociatedObject.DataContext is NumericArrayRowViewModel rowViewModel)
            {
                rowViewModel.IsEditing = true;
            }
        }

        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (AssociatedObject.DataContext is NumericArrayRowViewModel rowViewModel)
            {
                rowViewModel.IsEditing = false;
            }
        }
    }
}
