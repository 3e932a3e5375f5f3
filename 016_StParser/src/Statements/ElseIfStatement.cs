/*
 * Models one ELSIF branch of an IF as the condition it tests plus the body it guards, with the
 * span and first token passed to the shared body base.
 */
using System.Collections.Generic;
using System.Linq;
using StParser.Expressions;

namespace StParser.Statements
{
    /// <summary>
    /// "ELSIF condition THEN body".
    /// </summary>
    public class ElseIfStatement : BodyStatement
    {
        internal ElseIfStatement(int offset, int length, int line, int column, Token initial,
            IExpression condition, IEnumerable<IStatement> body)
            : base(offset, length, line, column, initial, body)
        {
            Condition = condition;
        }

        public IExpression Condition { get; }

        /// <summary>
        /// The condition comes before the body statements, as it does in the source.
        /// </summary>
        public override IEnumerable<ISyntaxNode> Children => Body.Prepend<ISyntaxNode>(Condition);
    }
}
