using System.Collections.Generic;

namespace StParser.Statements
{
    /// <summary>
    /// "PROGRAM name body END." Errors about the program point at its name.
    /// </summary>
    public class ProgramStatement : BodyStatement
    {
        internal ProgramStatement(int offset, int length, int line, int column, Token nameToken, string name,
            IEnumerable<IStatement> body)
            : base(offset, length, line, column, nameToken, body)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
