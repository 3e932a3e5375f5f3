/*
 * Models EXIT as a leaf node: it has no children, and its position comes from the one keyword
 * token.
 */
using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// EXIT: leaves the innermost loop.
    /// </summary>
    public class ExitStatement : BaseStatement
    {
        internal ExitStatement(Token token) : base(token)
        {
        }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
