using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// Stands in for an assignment whose dotted target could not be read; it spans the name before the dot.
    /// </summary>
    public class InvalidAssignmentByDotStatement : BaseStatement
    {
        internal InvalidAssignmentByDotStatement(Token token) : base(token)
        {
        }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
