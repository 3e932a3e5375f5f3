/*
 * Leaf node for an integer literal; the value is unsigned 32 bit, so it holds no sign.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// An integer literal.
    /// </summary>
    public class IntegerExpression : BaseExpression
    {
        public IntegerExpression(int offset, int length, int line, int column, uint value)
            : base(offset, length, line, column)
        {
            Value = value;
        }

        public uint Value { get; }
    }
}
