/*
 * Tree node for division; Left is the dividend and Right the divisor, and both are its children.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// left / right
    /// </summary>
    public class DivisionExpression : BinaryExpression
    {
        public DivisionExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
