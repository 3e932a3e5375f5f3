/*
 * Describes a write to a plain variable; it carries only the name, with no position.
 */
namespace StParser.Assignment
{
    /// <summary>
    /// "x := ..."
    /// </summary>
    public class VariableAssignmentTarget : IAssignmentTarget
    {
        public VariableAssignmentTarget(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }
    }
}
