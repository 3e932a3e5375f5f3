using StParser.Expressions;
using StParser.Types;

namespace Jalmenex.STLanguage.Domain.SyntaxTree
{
    /// <summary>
    /// A declared variable. Every type the language knows is an StType, so the type given is kept
    /// as one.
    /// </summary>
    public class Variable : IVariable
    {
        public Variable(string name, IStType type, VariableScope scope, IExpression defaultValue)
        {
            Name = name;
            Type = (StType)type;
            Scope = scope;
            DefaultValue = defaultValue;
        }

        public string Name { get; }
        public StType Type { get; }
        public VariableScope Scope { get; }

        /// <summary>
        /// The expression after ":=" in the declaration, or null when there is none.
        /// </summary>
        public IExpression DefaultValue { get; }
    }
}
