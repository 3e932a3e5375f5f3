/*
 * Holds the target of an assignment to an array element: the array's identifier and its index
 * expressions, in the order written.
 */
using System.Collections.Generic;
using System.Linq;
using StParser.Expressions;

namespace StParser.Assignment
{
    /// <summary>
    /// "a[i, j] := ..."
    /// </summary>
    public class ArrayAssignmentTarget : IAssignmentTarget
    {
        public ArrayAssignmentTarget(string identifier, IEnumerable<IExpression> indexExpressions)
        {
            Identifier = identifier;
            // Copies the sequence once, so a lazy query is not run again.
            IndexExpressions = indexExpressions.ToArray();
        }

        public string Identifier { get; }
        public IReadOnlyCollection<IExpression> IndexExpressions { get; }
    }
}
