/*
 * Names the variable and, as an integer literal node rather than any expression, the bit that a
 * bit write sets.
 */
using StParser.Expressions;

namespace StParser.Assignment
{
    /// <summary>
    /// "x.3 := ..."
    /// </summary>
    public class BitAssignmentTarget : IAssignmentTarget
    {
        public BitAssignmentTarget(string identifier, IntegerExpression bit)
        {
            Identifier = identifier;
            Bit = bit;
        }

        public string Identifier { get; }
        public IntegerExpression Bit { get; }
    }
}
