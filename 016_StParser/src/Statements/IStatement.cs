using System.Collections.Generic;

namespace StParser.Statements
{
    public interface IStatement : ISyntaxNode
    {
        /// <summary>
        /// Adds this statement to the body being parsed.
        /// </summary>
        void FillBody(IList<IStatement> body);
    }
}
