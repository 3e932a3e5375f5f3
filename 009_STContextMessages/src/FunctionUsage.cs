using System;

namespace STContext.Messages {
    /// <summary>
    /// Usage of functions containing in documents
    /// </summary>
    public class FunctionUsage {
        /// <summary>
        /// Unique IDE function identifier
        /// </summary>
        public Guid FunctionUId { get; }
        /// <summary>
        /// Line number in the text program
        /// </summary>
        public int LineNumber { get; }
        /// <summary>
        /// The position number in the text program
        /// </summary>
        public int LinePosition { get; }
        /// <summary>
        /// A program text of useage
        /// </summary>
        public string Text { get; }
        /// <summary>
        /// The length of useage text
        /// </summary>
        public int Length { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="functionUId">Unique IDE function identifier</param>
        /// <param name="lineNumber">Line number in the text program</param>
        /// <param name="linePosition">The position number in the text program</param>
        /// <param name="text">A program text of useage</param>
        /// <param name="length">The length of useage text</param>
        public FunctionUsage(Guid functionUId, int lineNumber, int linePosition, string text, int length) {
            // Values are stored unchecked; Length is passed separately and is not derived from
            // Text, so a caller must keep the two consistent itself.
            FunctionUId = functionUId;
            LineNumber = lineNumber;
            LinePosition = linePosition;
            // Text is kept as given and may be null, since the constructor does not check it.
            Text = text;
            Length = length;
        }
    }
}
