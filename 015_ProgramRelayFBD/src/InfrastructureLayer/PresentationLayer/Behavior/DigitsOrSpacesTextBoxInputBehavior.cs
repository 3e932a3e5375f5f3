/*
 * Limits a TextBox to the characters 0–9 and the space, for both typed and pasted text. Each input
 * is judged by building the text the box would hold afterwards: the current text with the
 * selection replaced by the input. The input is refused if any character of that result falls
 * outside the set. Typed input is refused by marking the event handled, and a paste is refused by
 * cancelling it.
 */
using Microsoft.Xaml.Behaviors;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Behavior
{
    /// <summary>
    /// Поведение, пропускающее через себя только цифры и пробелы.
    /// </summary>
    public sealed class DigitsOrSpacesTextBoxInputBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
        
            AssociatedObject.PreviewTextInput += OnPreviewTextInput;
            DataObject.AddPastingHandler(AssociatedObject, OnPaste);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewTextInput -= OnPreviewTextInput;
            DataObject.RemovePastingHandler(AssociatedObject, OnPaste);

            base.OnDetaching();
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Because the whole resulting text is checked, a box that already holds another
            // character, for example one set through a binding, refuses every further input.
            e.Handled = !ContainsOnlyDigitsOrSpaces(CreateTextAfterInput(e.Text));
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                var text = e.DataObject.GetData(DataFormats.UnicodeText) as string;

                if (text is not null)
                {
                    // Pastes with no Unicode text, or with text that fails the check, fall through
                    // to the cancel below.
                    if (ContainsOnlyDigitsOrSpaces(CreateTextAfterInput(text)))
                    {
                        return;
                    }
                }
            }

            e.CancelCommand();
        }

        private string CreateTextAfterInput(string input)
        {
            // Example: for text "12 3" with the caret at 2 and no selection, typing "5" gives "125
            // 3", which is accepted; with the caret at 1 and length 2 selected, typing "a" gives
            // "1a3", which is refused.
            var selectionStart = AssociatedObject.SelectionStart;
            var selectionLength = AssociatedObject.SelectionLength;

            return (AssociatedObject.Text ?? string.Empty)
                .Remove(selectionStart, selectionLength)
                .Insert(selectionStart, input ?? string.Empty);
        }

        private static bool ContainsOnlyDigitsOrSpaces(string text)
        {
            // An empty result passes, because All is true for an empty string.
            return text.All(symbol => symbol is (>= '0' and <= '9') or ' ');
        }
    }
}
