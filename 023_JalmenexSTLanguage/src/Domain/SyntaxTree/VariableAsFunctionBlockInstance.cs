using StParser.Types;

namespace Jalmenex.STLanguage.Domain.SyntaxTree
{
    /// <summary>
    /// A variable that holds an instance of a function block; its type is named after the block.
    /// Index is where the instance id is kept among the owner's variables.
    /// </summary>
    public class VariableAsFunctionBlockInstance : Variable
    {
        public VariableAsFunctionBlockInstance(string name, IStType type, VariableScope scope, int index)
            : base(name, type, scope, null)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
