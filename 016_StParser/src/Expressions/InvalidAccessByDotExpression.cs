namespace StParser.Expressions
{
    /// <summary>
    /// Stands in for "name." followed by something that is no member, bit or call; it keeps the
    /// name before the dot.
    /// </summary>
    public class InvalidAccessByDotExpression : BaseExpression
    {
        public InvalidAccessByDotExpression(Token initial) : base(initial)
        {
            IdentifierNameBeforeDot = initial.Value;
        }

        public string IdentifierNameBeforeDot { get; }
    }
}
