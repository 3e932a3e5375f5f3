/*
 * Tree node for a less-or-equal comparison; its operands and span all come from BinaryExpression.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// left &lt;= right
    /// </summary>
    public class LesserOrEqualsThanExpression : BinaryExpression
    {
        public LesserOrEqualsThanExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
