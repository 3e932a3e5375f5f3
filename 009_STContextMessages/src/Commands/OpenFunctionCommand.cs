using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    /// <summary>
    /// Asks to open a function by Guid and select a range. The range is given as four separate
    /// integers in the order start line, start column, end line, end column, the same layout as
    /// OpenFunctionBlockCommand.
    /// </summary>
    public class OpenFunctionCommand : Command
    {
        public Guid FunctionId { get; }

        public int StartSelectionLineNumber { get; }

        public int StartSelectionColumnNumber { get; }

        public int EndSelectionLineNumber { get; }

        public int EndSelectionColumnNumber { get; }


        /// <summary>
        /// All values are stored without validation; for example, start (5,1) with end (3,1) is
        /// kept exactly as given.
        /// </summary>
        public OpenFunctionCommand(Guid functionId, int startSelectionLineNumber,
            int startSelectionColumnNumber, int endSelectionLineNumber, int endSelectionColumnNumber)
        {
            this.FunctionId = functionId;
            this.StartSelectionLineNumber = startSelectionLineNumber;
            this.StartSelectionColumnNumber = startSelectionColumnNumber;
            this.EndSelectionLineNumber = endSelectionLineNumber;
            this.EndSelectionColumnNumber = endSelectionColumnNumber;
        }
    }
}
