using System.Collections.Generic;

namespace Jalmenex.STLanguage.Domain.Compilation.Operations
{
    /// <summary>
    /// An instruction on a variable: the two attribute words, then the variable's index, then the
    /// opcode. The machine reads the index at the opcode's address minus 2 and the attribute as a
    /// 32-bit word at minus 6.
    /// </summary>
    public class AttributedOperation : Operation
    {
        public AttributedOperation(OpCode opCode, VariableAttribute attribute, ushort index, int stackMovement, int line)
            : base(opCode, stackMovement, line)
        {
            Attribute = attribute;
            Index = index;
        }

        public VariableAttribute Attribute { get; }
        public ushort Index { get; }

        public override IEnumerable<ushort> Emit()
        {
            yield return Attribute.LowWord;
            yield return Attribute.HighWord;
            yield return Index;
            yield return OpCodeWord;
        }
    }
}
