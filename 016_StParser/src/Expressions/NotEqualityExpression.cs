/*
 * Tree node for an inequality test; its two children are Left then Right, as BinaryExpression
 * gives them.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// left &lt;&gt; right
    /// </summary>
    public class NotEqualityExpression : BinaryExpression
    {
        public NotEqualityExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
