/*
 * Tree node for exclusive OR; it keeps only the two operands and span of BinaryExpression.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// left XOR right
    /// </summary>
    public class XorExpression : BinaryExpression
    {
        public XorExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
