using System.Collections.Generic;

namespace StParser.Statements
{
    public abstract class BaseStatement : IStatement
    {
        /// <summary>
        /// The span covers the whole statement; generalErrorPosition is the element an error about
        /// the statement as a whole points at, usually its first token.
        /// </summary>
        protected BaseStatement(int offset, int length, int line, int column, ICodeElement generalErrorPosition)
        {
            Offset = offset;
            Length = length;
            Line = line;
            Column = column;
            GeneralErrorPosition = generalErrorPosition;
        }

        protected BaseStatement(ICodeElement codeElement)
            : this(codeElement.Offset, codeElement.Length, codeElement.Line, codeElement.Column, codeElement)
        {
        }

        public int Offset { get; }
        public int Length { get; }
        public int Line { get; }
        public int Column { get; }
        public ICodeElement GeneralErrorPosition { get; }

        public abstract IEnumerable<ISyntaxNode> Children { get; }

        public virtual void FillBody(IList<IStatement> body)
        {
            body.Add(this);
        }
    }
}
