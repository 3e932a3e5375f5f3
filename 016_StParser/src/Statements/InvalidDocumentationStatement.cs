using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// Stands in for a malformed documentation tag; it spans the tag text.
    /// </summary>
    public class InvalidDocumentationStatement : BaseStatement
    {
        internal InvalidDocumentationStatement(Token token) : base(token)
        {
        }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
