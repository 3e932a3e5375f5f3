using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// One name in a declaration list such as "a, b : REAL".
    /// </summary>
    public class VariableInDeclarationStatement : BaseStatement
    {
        internal VariableInDeclarationStatement(Token token, string name) : base(token)
        {
            Name = name;
        }

        public string Name { get; }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
