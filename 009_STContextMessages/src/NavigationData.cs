/*
 * A selection range given as start line, start column, end line and end column, all set once in
 * the constructor. These are the same four values, in the same order, that the open commands take
 * as separate integers.
 */
namespace STContext.Messages
{
    public class NavigationData
    {
        /// <summary>
        /// There is no ordering check, so an end before the start is stored unchanged.
        /// </summary>
        public NavigationData(int startSelectionLineNumber, int startSelectionColumnNumber, int endSelectionLineNumber, int endSelectionColumnNumber)
        {
            this.StartSelectionLineNumber = startSelectionLineNumber;
            this.StartSelectionColumnNumber = startSelectionColumnNumber;
            this.EndSelectionLineNumber = endSelectionLineNumber;
            this.EndSelectionColumnNumber = endSelectionColumnNumber;
        }

        public int StartSelectionLineNumber { get; }

        public int StartSelectionColumnNumber { get; }

        public int EndSelectionLineNumber { get; }

        public int EndSelectionColumnNumber { get; }
    }
}
