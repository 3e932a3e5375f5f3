/*
 * Holds a bit read from any expression, with the bit number as an integer literal.
 */
using System.Collections.Generic;

namespace StParser.Expressions
{
    /// <summary>
    /// "expression.3": one bit of a value.
    /// </summary>
    public class BitAccessExpression : BaseExpression
    {
        public BitAccessExpression(int offset, int length, int line, int column, IExpression expression, IntegerExpression bit)
            : base(offset, length, line, column)
        {
            Expression = expression;
            Bit = bit;
        }

        public IExpression Expression { get; }
        public IntegerExpression Bit { get; }

        /// <summary>
        /// Both parts are children, so a walk visits the bit literal after the value it reads from.
        /// </summary>
        public override IEnumerable<IExpression> Children => new[] { Expression, Bit };
    }
}
