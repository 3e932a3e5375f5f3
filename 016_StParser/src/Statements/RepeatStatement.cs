using System.Collections.Generic;
using System.Linq;
using StParser.Expressions;

namespace StParser.Statements
{
    /// <summary>
    /// "REPEAT body UNTIL condition END_REPEAT"; the body comes before the condition, as it runs.
    /// </summary>
    public class RepeatStatement : BodyStatement
    {
        internal RepeatStatement(int offset, int length, int line, int column, Token initial,
            IExpression condition, IEnumerable<IStatement> body)
            : base(offset, length, line, column, initial, body)
        {
            Condition = condition;
        }

        public IExpression Condition { get; }

        public override IEnumerable<ISyntaxNode> Children => Body.Append<ISyntaxNode>(Condition);
    }
}
