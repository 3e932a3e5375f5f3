/*
 * Describes a write to a member of a block instance, with the instance name and the member as a
 * variable node.
 */
using StParser.Expressions;

namespace StParser.Assignment
{
    /// <summary>
    /// "instance.member := ..."
    /// </summary>
    public class IdentifierVariableAccessByDotAssignmentTarget : IAssignmentTarget
    {
        public IdentifierVariableAccessByDotAssignmentTarget(string identifierNameBeforeDot, VariableExpression variable)
        {
            IdentifierNameBeforeDot = identifierNameBeforeDot;
            Variable = variable;
        }

        public string IdentifierNameBeforeDot { get; }
        public VariableExpression Variable { get; }
        /// <summary>
        /// Read through Variable, so it is the member's name, not the instance's.
        /// </summary>
        public string Identifier => Variable.Name;
    }
}
