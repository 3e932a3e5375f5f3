using System;

namespace STContext.Messages {
    /// <summary>
    /// Represents one function info element sended from STContext
    /// </summary>
    public sealed class CompiledFunction {
        /// <summary>
        /// Unique function identifier
        /// </summary>
        public Guid FunctionId { get; }
        /// <summary>
        /// Function PCode encoded in binary form
        /// </summary>
        public byte[] PCode { get; }
        /// <summary>
        /// Program index
        /// </summary>
        public int ProgramNetIndex { get; }
        /// <summary>
        /// Used stack depth (nesting)
        /// </summary>
        public int UsedStackDepth { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="functionId">Unique function identifier</param>
        /// <param name="pCode">Function PCode encoded in binary form</param>
        /// <param name="programNetIndex">Program index</param>
        /// <param name="usedStackDepth">Used stack depth (nesting)</param>
        public CompiledFunction(Guid functionId, byte[] pCode, int programNetIndex, int usedStackDepth) {
            // Fields are stored exactly as passed, with no checks; the PCode array is kept by
            // reference, so changes the caller makes afterward show through this object.
            FunctionId = functionId;
            PCode = pCode;
            ProgramNetIndex = programNetIndex;
            UsedStackDepth = usedStackDepth;
        }
    }
}
