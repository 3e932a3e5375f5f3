/*
 * Asks to open a function block by Guid and select a range. The range is given as four separate
 * integers rather than as a NavigationData, in the order start line, start column, end line, end
 * column.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class OpenFunctionBlockCommand : Command
    {
        public Guid FunctionBlockId { get; }

        public int StartSelectionLineNumber { get; }

        public int StartSelectionColumnNumber { get; }

        public int EndSelectionLineNumber { get; }

        public int EndSelectionColumnNumber { get; }

        /// <summary>
        /// Arguments are stored unchecked, so an end before the start or a negative value passes
        /// through unchanged. Conversions from NavigationData must keep the same four-value order.
        /// </summary>
        public OpenFunctionBlockCommand(Guid functionBlockId, int startSelectionLineNumber,
                            int startSelectionColumnNumber, int endSelectionLineNumber, int endSelectionColumnNumber)
        {
            this.FunctionBlockId = functionBlockId;
            this.StartSelectionLineNumber = startSelectionLineNumber;
            this.StartSelectionColumnNumber = startSelectionColumnNumber;
            this.EndSelectionLineNumber = endSelectionLineNumber;
            this.EndSelectionColumnNumber = endSelectionColumnNumber;
        }
    }
}
