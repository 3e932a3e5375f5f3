using System.Collections.Generic;

namespace Jalmenex.STLanguage.Domain.Compilation.Operations
{
    /// <summary>
    /// An instruction whose operand word is written before it, where the machine reads it back at
    /// the opcode's address minus 2.
    /// </summary>
    public class PrefixOperation : Operation
    {
        public PrefixOperation(OpCode opCode, ushort operand, int stackMovement, int line)
            : base(opCode, stackMovement, line)
        {
            Operand = operand;
        }

        public ushort Operand { get; }

        public override IEnumerable<ushort> Emit()
        {
            yield return Operand;
            yield return OpCodeWord;
        }
    }
}
