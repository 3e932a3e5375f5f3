/*
 * Emits the operation as its single opcode word, with no operand; the stack movement and source
 * line go unchanged to the base Operation.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguage.Domain.Compilation.Operations
{
    /// <summary>
    /// An instruction without operands: one code word.
    /// </summary>
    public class SimpleOperation : Operation
    {
        public SimpleOperation(OpCode opCode, int stackMovement, int line)
            : base(opCode, stackMovement, line)
        {
        }

        public override IEnumerable<ushort> Emit()
        {
            yield return OpCodeWord;
        }
    }
}
