using System.Collections.Generic;
using System.Linq;
using StParser.Expressions;

namespace StParser.Statements
{
    /// <summary>
    /// One branch of a CASE: "label, label: body".
    /// </summary>
    public class CaseStatement : BodyStatement
    {
        internal CaseStatement(int offset, int length, int line, int column, Token initial,
            IEnumerable<IExpression> expressions, IEnumerable<IStatement> body)
            : base(offset, length, line, column, initial, body)
        {
            Expressions = expressions.ToArray();
        }

        /// <summary>
        /// The labels of the branch.
        /// </summary>
        public IReadOnlyCollection<IExpression> Expressions { get; }

        public override IEnumerable<ISyntaxNode> Children => Expressions.Cast<ISyntaxNode>().Concat(Body);
    }
}
