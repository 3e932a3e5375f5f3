namespace Jalmenex.STLanguage.Application.BoundaryObjects
{
    /// <summary>
    /// A selection to show in a source file, from its start line and column to its end line and
    /// column.
    /// </summary>
    public class NavigationData
    {
        public NavigationData(int startSelectionLineNumber, int startSelectionColumnNumber, int endSelectionLineNumber, int endSelectionColumnNumber)
        {
            StartSelectionLineNumber = startSelectionLineNumber;
            StartSelectionColumnNumber = startSelectionColumnNumber;
            EndSelectionLineNumber = endSelectionLineNumber;
            EndSelectionColumnNumber = endSelectionColumnNumber;
        }

        public int StartSelectionLineNumber { get; }
        public int StartSelectionColumnNumber { get; }
        public int EndSelectionLineNumber { get; }
        public int EndSelectionColumnNumber { get; }
    }
}
