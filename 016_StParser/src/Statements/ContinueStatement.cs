using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// CONTINUE: goes on with the next pass of the innermost loop.
    /// </summary>
    public class ContinueStatement : BaseStatement
    {
        internal ContinueStatement(Token token) : base(token)
        {
        }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
