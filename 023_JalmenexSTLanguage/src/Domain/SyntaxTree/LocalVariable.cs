using StParser.Expressions;
using StParser.Types;

namespace Jalmenex.STLanguage.Domain.SyntaxTree
{
    /// <summary>
    /// A variable of a function's VAR section, seen only inside the function.
    /// </summary>
    public class LocalVariable : Variable
    {
        public LocalVariable(string name, IStType type, IExpression defaultValue)
            : base(name, type, VariableScope.Private, defaultValue)
        {
        }
    }
}
