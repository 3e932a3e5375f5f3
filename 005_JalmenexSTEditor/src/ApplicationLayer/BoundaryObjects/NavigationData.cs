/*
 * Holds where the editor should place a selection and its caret after navigating, as six read-only
 * line and column numbers set once in the constructor. Three static factories cover the common
 * cases: caret at the selection start, caret at the selection end, or a lone caret with an empty
 * selection.
 */
namespace Jalmenex.STEditor.ApplicationLayer.BoundaryObjects
{
    /// <summary>
    /// Immutable state object to set selection and position caret on lines
    /// </summary>
    public class NavigationData
    {
        public int CaretLineNumber { get; }
        public int CaretColumnNumber { get; }
        public int StartSelectionLineNumber { get; }
        public int StartSelectionColumnNumber { get; }
        public int EndSelectionLineNumber { get; }
        public int EndSelectionColumnNumber { get; }

        /// <summary>
        /// Argument order is selection start, selection end, then caret. Values are stored as
        /// given, with no check that start precedes end.
        /// </summary>
        public NavigationData(
            int startSelectionLineNumber,
            int startSelectionColumnNumber,
            int endSelectionLineNumber,
            int endSelectionColumnNumber,
            int caretLineNumber,
            int caretColumnNumber)
        {
            StartSelectionLineNumber = startSelectionLineNumber;
            StartSelectionColumnNumber = startSelectionColumnNumber;
            EndSelectionLineNumber = endSelectionLineNumber;
            EndSelectionColumnNumber = endSelectionColumnNumber;
            CaretLineNumber = caretLineNumber;
            CaretColumnNumber = caretColumnNumber;
        }

        public static NavigationData WhenCaretCoincideToSelectionStart(
            int startSelectionLineNumber,
            int startSelectionColumnNumber,
            int endSelectionLineNumber,
            int endSelectionColumnNumber) =>
            new NavigationData(startSelectionLineNumber, startSelectionColumnNumber, endSelectionLineNumber, endSelectionColumnNumber, startSelectionLineNumber, startSelectionColumnNumber);

        public static NavigationData WhenCaretCoincideToSelectionEnd(
            int startSelectionLineNumber,
            int startSelectionColumnNumber,
            int endSelectionLineNumber,
            int endSelectionColumnNumber) =>
            new NavigationData(startSelectionLineNumber, startSelectionColumnNumber, endSelectionLineNumber, endSelectionColumnNumber, endSelectionLineNumber, endSelectionColumnNumber);

        public static NavigationData FromCaretPosition(
            int caretLineNumber,
            int caretColumnNumber) =>
            new NavigationData(caretLineNumber, caretColumnNumber, caretLineNumber, caretColumnNumber, caretLineNumber, caretColumnNumber);
    }
}
