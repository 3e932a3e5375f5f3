/*
 * Tree node for a strict greater-than comparison; Left and Right are its operands and its only
 * children.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// left &gt; right
    /// </summary>
    public class GreaterThanExpression : BinaryExpression
    {
        public GreaterThanExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
