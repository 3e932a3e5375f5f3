// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Document.TextSegmentCollection: segments of a
// document that move with its text. A change before a segment shifts it; a segment whose text is
// replaced covers the new text.
using System.Collections;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    public sealed class TextSegmentCollection<T> : ICollection<T>
        where T : TextSegment
    {
        private readonly List<T> _segments = new List<T>();

        public TextSegmentCollection(TextDocument document)
        {
            document.Changed += OnDocumentChanged;
        }

        public int Count => _segments.Count;
        public bool IsReadOnly => false;

        public void Add(T item) => _segments.Add(item);
        public bool Remove(T item) => _segments.Remove(item);
        public void Clear() => _segments.Clear();
        public bool Contains(T item) => _segments.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => _segments.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _segments.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void OnDocumentChanged(int offset, int removedLength, int insertedLength)
        {
            foreach (var segment in _segments)
            {
                var start = Move(segment.StartOffset, offset, removedLength, insertedLength, true);
                var end = Move(segment.EndOffset, offset, removedLength, insertedLength, false);
                segment.StartOffset = start;
                segment.Length = end - start;
            }
        }

        /// <summary>
        /// A start inside the replaced text goes to its beginning and an end to its new end.
        /// </summary>
        private static int Move(int position, int offset, int removedLength, int insertedLength, bool isStart)
        {
            if (position < offset || (isStart && position == offset))
                return position;
            if (position >= offset + removedLength)
                return position + insertedLength - removedLength;
            return isStart ? offset : offset + insertedLength;
        }
    }
}
