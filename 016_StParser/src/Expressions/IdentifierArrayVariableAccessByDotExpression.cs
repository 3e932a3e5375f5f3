/*
 * Holds a read of one array element that belongs to a block instance: the instance name as a
 * string, the member as a variable node, and the indices.
 */
using System.Collections.Generic;
using System.Linq;

namespace StParser.Expressions
{
    /// <summary>
    /// "instance.member[i, j]": an element of an array member of a function block instance.
    /// </summary>
    public class IdentifierArrayVariableAccessByDotExpression : BaseExpression
    {
        public IdentifierArrayVariableAccessByDotExpression(int offset, int length, int line, int column,
            string identifierNameBeforeDot, VariableExpression variable, IEnumerable<IExpression> indexExpressions)
            : base(offset, length, line, column)
        {
            IdentifierNameBeforeDot = identifierNameBeforeDot;
            Variable = variable;
            IndexExpressions = indexExpressions.ToArray();
        }

        public string IdentifierNameBeforeDot { get; }
        public VariableExpression Variable { get; }
        public IReadOnlyCollection<IExpression> IndexExpressions { get; }

        /// <summary>
        /// Only the indices are children; Variable is not, so a walk of the tree does not reach the
        /// member node.
        /// </summary>
        public override IEnumerable<IExpression> Children => IndexExpressions;
    }
}
