namespace StParser.Expressions
{
    /// <summary>
    /// A T# literal; the value is in milliseconds.
    /// </summary>
    public class TimeValueExpression : BaseExpression
    {
        public TimeValueExpression(int offset, int length, int line, int column, uint value)
            : base(offset, length, line, column)
        {
            Value = value;
        }

        public uint Value { get; }
    }
}
