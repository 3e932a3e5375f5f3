/*
 * Tree node for a strict less-than comparison; it adds nothing to the two operands of
 * BinaryExpression.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// left &lt; right
    /// </summary>
    public class LesserThanExpression : BinaryExpression
    {
        public LesserThanExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
