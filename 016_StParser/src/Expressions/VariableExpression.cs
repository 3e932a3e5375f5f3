/*
 * Leaf node for a plain variable name; it has no children.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// A plain variable name.
    /// </summary>
    public class VariableExpression : BaseExpression
    {
        public VariableExpression(int offset, int length, int line, int column, string name)
            : base(offset, length, line, column)
        {
            Name = name;
        }

        /// <summary>
        /// Copies the span of codeElement, for a name whose position is already known.
        /// </summary>
        public VariableExpression(ICodeElement codeElement, string name) : base(codeElement)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
