using System.Collections.Generic;

namespace Jalmenex.STLanguage.Domain.Compilation.Operations
{
    /// <summary>
    /// One instruction with its operand words. StackMovement is the number of stack elements it
    /// leaves minus the number it takes, e.g. -1 for an operation on two values that gives one.
    /// </summary>
    public abstract class Operation
    {
        private const ushort OpCodeFlag = 0x8000;
        private const ushort FullOpCodes = 0x8F00;

        protected Operation(OpCode opCode, int stackMovement, int line)
        {
            OpCode = opCode;
            StackMovement = stackMovement;
            Line = line;
        }

        public OpCode OpCode { get; }
        public int StackMovement { get; }

        /// <summary>
        /// The source line the operation was compiled from; 0 for code the compiler supplies.
        /// </summary>
        public int Line { get; }

        /// <summary>
        /// The code words, in the order they are written.
        /// </summary>
        public abstract IEnumerable<ushort> Emit();

        protected ushort OpCodeWord => (ushort)OpCode >= FullOpCodes
            ? (ushort)OpCode
            : (ushort)((ushort)OpCode | OpCodeFlag);
    }
}
