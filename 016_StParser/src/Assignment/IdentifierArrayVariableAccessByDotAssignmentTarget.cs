/*
 * Describes a write to one element of an array member of a block instance: the instance name, the
 * member name as Identifier, and one index expression per dimension.
 */
using System.Collections.Generic;
using System.Linq;
using StParser.Expressions;

namespace StParser.Assignment
{
    /// <summary>
    /// "instance.member[i] := ..."
    /// </summary>
    public class IdentifierArrayVariableAccessByDotAssignmentTarget : IAssignmentTarget
    {
        public IdentifierArrayVariableAccessByDotAssignmentTarget(string identifierNameBeforeDot, string variableName,
            IEnumerable<IExpression> indexExpressions)
        {
            IdentifierNameBeforeDot = identifierNameBeforeDot;
            Identifier = variableName;
            // Copied once, so a lazy sequence is not run again.
            IndexExpressions = indexExpressions.ToArray();
        }

        public string IdentifierNameBeforeDot { get; }
        public string Identifier { get; }
        public IReadOnlyCollection<IExpression> IndexExpressions { get; }
    }
}
