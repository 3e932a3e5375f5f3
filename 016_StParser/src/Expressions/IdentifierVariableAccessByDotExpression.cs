/*
 * Holds a read of a block instance's member as two plain strings; it keeps no child nodes, so
 * Children stays empty.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// "instance.member": a member of a function block instance.
    /// </summary>
    public class IdentifierVariableAccessByDotExpression : BaseExpression
    {
        public IdentifierVariableAccessByDotExpression(int offset, int length, int line, int column,
            string identifierNameBeforeDot, string variableName)
            : base(offset, length, line, column)
        {
            IdentifierNameBeforeDot = identifierNameBeforeDot;
            VariableName = variableName;
        }

        /// <summary>
        /// Takes its span from codeElement, which is copied and not kept; the two names are given
        /// separately.
        /// </summary>
        public IdentifierVariableAccessByDotExpression(ICodeElement codeElement, string identifierNameBeforeDot, string variableName)
            : base(codeElement)
        {
            IdentifierNameBeforeDot = identifierNameBeforeDot;
            VariableName = variableName;
        }

        public string IdentifierNameBeforeDot { get; }
        public string VariableName { get; }
    }
}
