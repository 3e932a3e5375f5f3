/*
 * Holds a FOR loop as its initializing assignment, upper bound, optional step and body, and lists
 * them as children in that order.
 */
using System.Collections.Generic;
using StParser.Expressions;

namespace StParser.Statements
{
    /// <summary>
    /// "FOR i := start TO end [BY step] DO body END_FOR".
    /// </summary>
    public class ForStatement : BodyStatement
    {
        internal ForStatement(int offset, int length, int line, int column, Token initial,
            IEnumerable<IStatement> body, AssignmentStatement initializer, IExpression to, IExpression by)
            : base(offset, length, line, column, initial, body)
        {
            Initializer = initializer;
            To = to;
            By = by;
        }

        public AssignmentStatement Initializer { get; }
        public IExpression To { get; }

        /// <summary>
        /// Null when the loop has no BY.
        /// </summary>
        public IExpression By { get; }

        public override IEnumerable<ISyntaxNode> Children
        {
            get
            {
                yield return Initializer;
                yield return To;
                // By is null when there is no BY clause, so it is skipped rather than yielded as a
                // null child; "FOR i := 1 TO 5 DO x := i; END_FOR" yields the initializer, To,
                // then the one body statement.
                if (By != null)
                    yield return By;
                foreach (var statement in Body)
                    yield return statement;
            }
        }
    }
}
