/*
 * Holds the initial element values of an array declaration as a list of expressions, which are
 * also its children in source order.
 */
using System.Collections.Generic;
using System.Linq;

namespace StParser.Expressions
{
    /// <summary>
    /// "[v1, v2, ...]": the initial elements of an array declaration.
    /// </summary>
    public class ArrayDefaultValueExpression : BaseExpression
    {
        public ArrayDefaultValueExpression(int offset, int length, int line, int column, IEnumerable<IExpression> defaultExpressions)
            : base(offset, length, line, column)
        {
            // Copied once, so Children gives the same order each time.
            DefaultExpressions = defaultExpressions.ToArray();
        }

        public IReadOnlyCollection<IExpression> DefaultExpressions { get; }

        public override IEnumerable<IExpression> Children => DefaultExpressions;
    }
}
