using System.Collections.Generic;

namespace StParser.Statements
{
    /// <summary>
    /// "BEGIN body", running up to the token that closes the body.
    /// </summary>
    public class ProgramBlockStatement : BodyStatement
    {
        internal ProgramBlockStatement(int offset, int length, int line, int column, Token initial,
            IEnumerable<IStatement> body)
            : base(offset, length, line, column, initial, body)
        {
        }
    }
}
