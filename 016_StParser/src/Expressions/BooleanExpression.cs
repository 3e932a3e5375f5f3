/*
 * Leaf node for a boolean literal; it has no children and keeps its value as a bool.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// TRUE or FALSE.
    /// </summary>
    public class BooleanExpression : BaseExpression
    {
        public BooleanExpression(int offset, int length, int line, int column, bool value)
            : base(offset, length, line, column)
        {
            Value = value;
        }

        public bool Value { get; }
    }
}
