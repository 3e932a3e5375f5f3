namespace StParser.Expressions
{
    /// <summary>
    /// A real literal, and a negated number literal.
    /// </summary>
    public class FloatExpression : BaseExpression
    {
        public FloatExpression(int offset, int length, int line, int column, float value)
            : base(offset, length, line, column)
        {
            Value = value;
        }

        public float Value { get; }
    }
}
