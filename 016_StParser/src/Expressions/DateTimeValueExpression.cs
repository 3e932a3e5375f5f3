namespace StParser.Expressions
{
    /// <summary>
    /// A DT# literal; the value is in seconds since 1.1.2000-00:00:00.
    /// </summary>
    public class DateTimeValueExpression : BaseExpression
    {
        public DateTimeValueExpression(int offset, int length, int line, int column, uint value)
            : base(offset, length, line, column)
        {
            Value = value;
        }

        public uint Value { get; }
    }
}
