/*
 * Gives each expression node its source span and, by default, no children; subclasses with
 * operands override Children.
 */
using System.Collections.Generic;
using System.Linq;

namespace StParser.Expressions
{
    public abstract class BaseExpression : IExpression
    {
        protected BaseExpression(int offset, int length, int line, int column)
        {
            Offset = offset;
            Length = length;
            Line = line;
            Column = column;
        }

        /// <summary>
        /// Copies the position now; the element itself is not kept.
        /// </summary>
        protected BaseExpression(ICodeElement codeElement)
            : this(codeElement.Offset, codeElement.Length, codeElement.Line, codeElement.Column)
        {
        }

        public int Offset { get; }
        public int Length { get; }
        public int Line { get; }
        public int Column { get; }

        /// <summary>
        /// The operands, in source order; literals and names have none.
        /// </summary>
        public virtual IEnumerable<IExpression> Children => Enumerable.Empty<IExpression>();

        /// <summary>
        /// Forwards to the typed property, so a walk through ISyntaxNode also sees the overrides of
        /// subclasses.
        /// </summary>
        IEnumerable<ISyntaxNode> ISyntaxNode.Children => Children;
    }
}
