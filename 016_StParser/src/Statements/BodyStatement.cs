using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// A statement that holds a list of statements. The body is copied once when the node is built.
    /// </summary>
    public abstract class BodyStatement : BaseStatement
    {
        protected BodyStatement(int offset, int length, int line, int column, ICodeElement generalErrorPosition,
            IEnumerable<IStatement> body)
            : base(offset, length, line, column, generalErrorPosition)
        {
            Body = body.ToArray();
        }

        public IReadOnlyCollection<IStatement> Body { get; }

        public override IEnumerable<ISyntaxNode> Children => Body;
    }
}
