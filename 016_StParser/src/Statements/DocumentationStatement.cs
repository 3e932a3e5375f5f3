using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// One "&lt;name&gt;value&lt;/name&gt;" tag of a documentation line; the span covers the whole tag.
    /// </summary>
    public class DocumentationStatement : BaseStatement
    {
        internal DocumentationStatement(string name, string value, Token token) : base(token)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
