using System.Collections.Generic;

namespace StParser.Statements
{
    /// <summary>
    /// The ELSE branch of an IF or a CASE.
    /// </summary>
    public class ElseStatement : BodyStatement
    {
        internal ElseStatement(int offset, int length, int line, int column, Token initial,
            IEnumerable<IStatement> body)
            : base(offset, length, line, column, initial, body)
        {
        }
    }
}
