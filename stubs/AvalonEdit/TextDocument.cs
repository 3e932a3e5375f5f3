// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Document.TextDocument: the text of an editor
// with its undo history. Every change goes through Replace, which tells the segment collections
// and records the change for undo.
using System;
using System.Text.RegularExpressions;

namespace ICSharpCode.AvalonEdit.Document
{
    public sealed class TextDocument
    {
        private string _text;

        public TextDocument(string text)
        {
            _text = text ?? string.Empty;
            UndoStack = new UndoStack(this);
        }

        /// <summary>
        /// Setting the text replaces all of it as one change that can be undone.
        /// </summary>
        public string Text
        {
            get => _text;
            set => Replace(0, _text.Length, value ?? string.Empty);
        }

        public UndoStack UndoStack { get; }

        /// <summary>
        /// Raised after each change with its offset, the removed length and the inserted length.
        /// </summary>
        internal event Action<int, int, int> Changed;

        /// <summary>
        /// Raised after each change of the text, the editor's own and that of undo and redo.
        /// </summary>
        public event EventHandler TextChanged;

        public void Replace(int offset, int length, string text)
        {
            var removed = _text.Substring(offset, length);
            ApplyChange(offset, length, text);
            UndoStack.Push(offset, removed, text);
        }

        public string GetText(int offset, int length)
        {
            return _text.Substring(offset, length);
        }

        /// <summary>
        /// Lines are numbered from 1; a line break is "\r\n", "\n" or "\r".
        /// </summary>
        public DocumentLine GetLineByNumber(int number)
        {
            if (number < 1)
                throw new ArgumentOutOfRangeException(nameof(number));

            var offset = 0;
            var lineNumber = 1;
            foreach (Match lineBreak in Regex.Matches(_text, "\r\n|\n|\r"))
            {
                if (lineNumber == number)
                    return new DocumentLine(offset, lineBreak.Index - offset);

                offset = lineBreak.Index + lineBreak.Length;
                lineNumber++;
            }

            if (lineNumber == number)
                return new DocumentLine(offset, _text.Length - offset);

            throw new ArgumentOutOfRangeException(nameof(number));
        }

        internal void ApplyChange(int offset, int length, string text)
        {
            _text = _text.Substring(0, offset) + text + _text.Substring(offset + length);
            Changed?.Invoke(offset, length, text.Length);
            TextChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
