using System.Collections.Generic;
using System.Linq;
using StParser.Assignment;
using StParser.Expressions;

namespace StParser.Statements
{
    /// <summary>
    /// "target := expression", and the bindings of a block call, where an output "x => y" is
    /// stored as y := x.
    /// </summary>
    public class AssignmentStatement : BaseStatement
    {
        internal AssignmentStatement(int offset, int length, int line, int column, ICodeElement initial,
            IAssignmentTarget target, IExpression source)
            : base(offset, length, line, column, initial)
        {
            Target = target;
            Expression = source;
        }

        /// <summary>
        /// The span is that of codeElement.
        /// </summary>
        internal AssignmentStatement(ICodeElement codeElement, ICodeElement initial, IAssignmentTarget target, IExpression source)
            : this(codeElement.Offset, codeElement.Length, codeElement.Line, codeElement.Column, initial, target, source)
        {
        }

        public IAssignmentTarget Target { get; }
        public IExpression Expression { get; }

        /// <summary>
        /// The index expressions of an array target come first, then the assigned expression.
        /// </summary>
        public override IEnumerable<ISyntaxNode> Children => Target switch
        {
            ArrayAssignmentTarget array => array.IndexExpressions.Append(Expression),
            IdentifierArrayVariableAccessByDotAssignmentTarget array => array.IndexExpressions.Append(Expression),
            _ => new[] { Expression }
        };
    }
}
