/*
 * Tree node for logical OR; it only passes its span and two operands to BinaryExpression.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// left OR right
    /// </summary>
    public class OrExpression : BinaryExpression
    {
        public OrExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
