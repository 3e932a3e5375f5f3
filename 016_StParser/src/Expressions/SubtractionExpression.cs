/*
 * Tree node for subtraction; Right is taken from Left, and both are children in that order.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// left - right
    /// </summary>
    public class SubtractionExpression : BinaryExpression
    {
        public SubtractionExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
