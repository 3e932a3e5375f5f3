namespace StParser.Expressions
{
    /// <summary>
    /// "group.name" where the name before the dot is no declared variable.
    /// </summary>
    public class SystemConstantExpression : BaseExpression
    {
        public SystemConstantExpression(int offset, int length, int line, int column,
            string identifierNameBeforeDot, string constantName)
            : base(offset, length, line, column)
        {
            IdentifierNameBeforeDot = identifierNameBeforeDot;
            ConstantName = constantName;
        }

        public string IdentifierNameBeforeDot { get; }
        public string ConstantName { get; }
    }
}
