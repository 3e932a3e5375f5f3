using System.Collections.Generic;
using System.Linq;
using StParser.Expressions;

namespace StParser.Statements
{
    /// <summary>
    /// "IF condition THEN body {ELSIF ...} [ELSE ...] END_IF".
    /// </summary>
    public class IfStatement : BodyStatement
    {
        internal IfStatement(int offset, int length, int line, int column, Token initial,
            IExpression condition, IEnumerable<IStatement> body,
            IEnumerable<ElseIfStatement> elseIfStatements, ElseStatement elseStatement)
            : base(offset, length, line, column, initial, body)
        {
            Condition = condition;
            ElseIfStatements = elseIfStatements.ToArray();
            ElseStatement = elseStatement;
        }

        public IExpression Condition { get; }
        public IReadOnlyCollection<ElseIfStatement> ElseIfStatements { get; }

        /// <summary>
        /// Null when there is no ELSE.
        /// </summary>
        public ElseStatement ElseStatement { get; }

        /// <summary>
        /// Condition, body, ELSIF branches in source order, then ELSE when present.
        /// </summary>
        public override IEnumerable<ISyntaxNode> Children
        {
            get
            {
                yield return Condition;
                foreach (var statement in Body)
                    yield return statement;
                foreach (var elseIf in ElseIfStatements)
                    yield return elseIf;
                if (ElseStatement != null)
                    yield return ElseStatement;
            }
        }
    }
}
