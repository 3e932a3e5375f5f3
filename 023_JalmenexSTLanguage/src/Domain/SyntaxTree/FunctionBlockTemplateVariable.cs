using StParser.Expressions;
using StParser.Types;

namespace Jalmenex.STLanguage.Domain.SyntaxTree
{
    /// <summary>
    /// A variable of a function block. Each instance keeps its own value of it, found by Index.
    /// </summary>
    public class FunctionBlockTemplateVariable : Variable
    {
        public FunctionBlockTemplateVariable(string name, IStType type, VariableScope scope, int index, IExpression defaultValue)
            : base(name, type, scope, defaultValue)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
