using System.Collections.Generic;

namespace StParser.Expressions
{
    /// <summary>
    /// An operator between two operands; the span runs from the left operand to the right one.
    /// </summary>
    public abstract class BinaryExpression : BaseExpression
    {
        protected BinaryExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column)
        {
            Left = left;
            Right = right;
        }

        public IExpression Left { get; }
        public IExpression Right { get; }

        public override IEnumerable<IExpression> Children => new[] { Left, Right };
    }
}
