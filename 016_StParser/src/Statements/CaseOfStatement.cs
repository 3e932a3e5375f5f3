/*
 * Holds a CASE statement: the selector expression, its branches in source order and an optional
 * ELSE; Children yields them in that order for tree walks.
 */
using System.Collections.Generic;
using System.Linq;
using StParser.Expressions;

namespace StParser.Statements
{
    /// <summary>
    /// "CASE expression OF branches [ELSE body] END_CASE".
    /// </summary>
    public class CaseOfStatement : BaseStatement
    {
        internal CaseOfStatement(int offset, int length, int line, int column, Token initial,
            IExpression expression, IEnumerable<CaseStatement> cases, ElseStatement elseStatement)
            : base(offset, length, line, column, initial)
        {
            Expression = expression;
            Cases = cases.ToArray();
            ElseStatement = elseStatement;
        }

        public IExpression Expression { get; }
        public IReadOnlyCollection<CaseStatement> Cases { get; }

        /// <summary>
        /// Null when there is no ELSE.
        /// </summary>
        public ElseStatement ElseStatement { get; }

        /// <summary>
        /// Built as an iterator, so it runs again on each enumeration and reflects the stored
        /// parts, which are fixed at construction.
        /// </summary>
        public override IEnumerable<ISyntaxNode> Children
        {
            get
            {
                yield return Expression;
                foreach (var caseStatement in Cases)
                    yield return caseStatement;
                // A missing ELSE yields nothing rather than a null child.
                if (ElseStatement != null)
                    yield return ElseStatement;
            }
        }
    }
}
