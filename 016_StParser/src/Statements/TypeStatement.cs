using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// The type named in a declaration or a function signature.
    /// </summary>
    public class TypeStatement : BaseStatement
    {
        internal TypeStatement(int offset, int length, int line, int column, ICodeElement generalErrorPosition, string type)
            : base(offset, length, line, column, generalErrorPosition)
        {
            Type = type;
        }

        /// <summary>
        /// The span is that of codeElement; errors point at typeToken.
        /// </summary>
        internal TypeStatement(string type, Token typeToken, ICodeElement codeElement)
            : this(codeElement.Offset, codeElement.Length, codeElement.Line, codeElement.Column, typeToken, type)
        {
        }

        /// <summary>
        /// The type name as written, e.g. "REAL" or "lib.T".
        /// </summary>
        public string Type { get; }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
