namespace StParser.Expressions
{
    /// <summary>
    /// left AND right, or left &amp; right
    /// </summary>
    public class AndExpression : BinaryExpression
    {
        public AndExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
