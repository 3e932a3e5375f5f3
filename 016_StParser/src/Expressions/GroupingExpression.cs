/*
 * Wraps a parenthesized expression in a node of its own, so the grouping stays visible in the
 * tree.
 */
using System.Collections.Generic;

namespace StParser.Expressions
{
    /// <summary>
    /// (expression)
    /// </summary>
    public class GroupingExpression : BaseExpression
    {
        public GroupingExpression(int offset, int length, int line, int column, IExpression expression)
            : base(offset, length, line, column)
        {
            Expression = expression;
        }

        public IExpression Expression { get; }

        /// <summary>
        /// The inner expression is the only child.
        /// </summary>
        public override IEnumerable<IExpression> Children => new[] { Expression };
    }
}
