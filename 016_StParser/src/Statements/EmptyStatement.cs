/*
 * Models a lone semicolon as a leaf statement with no children, whose span is that of its single
 * token.
 */
using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// A lone ";".
    /// </summary>
    public class EmptyStatement : BaseStatement
    {
        internal EmptyStatement(Token token) : base(token)
        {
        }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
