/*
 * Tree node for addition; it adds no members, so its operands and span come from BinaryExpression.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// left + right
    /// </summary>
    public class AdditionExpression : BinaryExpression
    {
        public AdditionExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
