using System.Collections.Generic;

namespace Jalmenex.STLanguage.Domain.Compilation.Operations
{
    /// <summary>
    /// Calls the network of a function block for the instance whose id is on top of the stack; the
    /// id is taken off. The network number is the operand word after the opcode, and the word after
    /// it is not used by a call.
    /// </summary>
    public class FunctionBlockInstanceOperation : Operation
    {
        public FunctionBlockInstanceOperation(int networkNumber, int line)
            : base(OpCode.CallFb, -1, line)
        {
            NetworkNumber = networkNumber;
        }

        public int NetworkNumber { get; }

        public override IEnumerable<ushort> Emit()
        {
            yield return OpCodeWord;
            yield return (ushort)NetworkNumber;
            yield return 0;
        }
    }
}
