using System.Collections.Generic;

namespace Jalmenex.STLanguage.Domain.Compilation.Operations
{
    /// <summary>
    /// An instruction whose 32-bit operand follows it, the low word first, where the machine reads
    /// it at the opcode's address plus 2: the value of StackLoad, the network of Call, and the
    /// target of Goto and JumpNot in the high word.
    /// </summary>
    public class ImmediateOperation : Operation
    {
        public ImmediateOperation(OpCode opCode, uint operand, int stackMovement, int line)
            : base(opCode, stackMovement, line)
        {
            Operand = operand;
        }

        /// <summary>
        /// A jump's target is known only once the code after it is compiled, so it is set then.
        /// </summary>
        public uint Operand { get; internal set; }

        public override IEnumerable<ushort> Emit()
        {
            yield return OpCodeWord;
            yield return (ushort)Operand;
            yield return (ushort)(Operand >> 16);
        }
    }
}
