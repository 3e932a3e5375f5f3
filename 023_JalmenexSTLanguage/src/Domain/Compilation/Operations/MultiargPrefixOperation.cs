using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguage.Domain.Compilation.Operations
{
    /// <summary>
    /// An instruction with several operand words before it, written in the order given, so the
    /// last one sits just before the opcode.
    /// </summary>
    public class MultiargPrefixOperation : Operation
    {
        private readonly ushort[] _operands;

        public MultiargPrefixOperation(OpCode opCode, ushort[] operands, int stackMovement, int line)
            : base(opCode, stackMovement, line)
        {
            _operands = operands.ToArray();
        }

        public override IEnumerable<ushort> Emit()
        {
            return _operands.Append(OpCodeWord);
        }
    }
}
