using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// RETURN: leaves the current function or block.
    /// </summary>
    public class ReturnStatement : BaseStatement
    {
        internal ReturnStatement(Token token) : base(token)
        {
        }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
