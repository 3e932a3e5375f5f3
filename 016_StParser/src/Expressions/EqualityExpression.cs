/*
 * Tree node for an equality test; its children are Left and Right, in that order.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// left = right
    /// </summary>
    public class EqualityExpression : BinaryExpression
    {
        public EqualityExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
