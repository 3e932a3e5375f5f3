/*
 * Wraps one operand in an arithmetic negation; the operand is the single child, so a walk of the
 * tree goes from this node straight to it.
 */
using System.Collections.Generic;

namespace StParser.Expressions
{
    /// <summary>
    /// -expression, for operands other than number literals
    /// </summary>
    public class NegationExpression : BaseExpression
    {
        public NegationExpression(int offset, int length, int line, int column, IExpression expression)
            : base(offset, length, line, column)
        {
            Expression = expression;
        }

        public IExpression Expression { get; }

        public override IEnumerable<IExpression> Children => new[] { Expression };
    }
}
