namespace StParser.Expressions
{
    /// <summary>
    /// Stands in for an expression that failed to parse; it spans the tokens skipped after the error.
    /// </summary>
    public class InvalidExpression : BaseExpression
    {
        public InvalidExpression(int offset, int length, int line, int column)
            : base(offset, length, line, column)
        {
        }
    }
}
