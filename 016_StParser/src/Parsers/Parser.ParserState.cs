/*
 * Holds the parse state shared by every parsing method: the token list, a cursor and the errors
 * found so far. Position is the index of the last consumed token, so a state created with -1 has
 * consumed nothing yet.
 */
using System.Collections.Generic;
using System.Linq;
using StParser.Properties;

namespace StParser.Parsers
{
    public partial class Parser
    {
        internal class ParserState
        {
            public ParserState(int position, IList<Token> tokens)
            {
                Position = position;
                Tokens = tokens;
                Errors = new List<ParseError>();
            }

            public int Position { get; set; }

            public IList<Token> Tokens { get; }

            /// <summary>
            /// Errors only accumulate here and are never thrown; parsing continues after each one.
            /// </summary>
            public IList<ParseError> Errors { get; }

            public void AddError(int offset, int line, int column, int length, string message)
            {
                Errors.Add(new ParseError(offset, line, column, length, message));
            }

            public void AddError(ICodeElement element, string message)
            {
                Errors.Add(new ParseError(element, message));
            }

            /// <summary>
            /// Places a one-character error just after element: offset 10, column 5 and length 3
            /// put it at offset 13, column 8. The expected types are quoted and joined by the
            /// localized 'or'. Aggregate without a seed throws on an empty sequence, so at least
            /// one type must be passed.
            /// </summary>
            public void AddExpectedSymbolErrorAfter(ICodeElement element, IEnumerable<TokenType> expectedTokenTypes)
            {
                var types = expectedTokenTypes
                    .Select(t => $"'{t.ToUserString()}'")
                    .Aggregate((t1, t2) => $"{t1} {Resources.Or} {t2}");

                Errors.Add(new ParseError(element.Offset + element.Length, element.Line, element.Column + element.Length, 1, $"{Resources.ProgramError_SymbolExpected} {types}"));
            }
        }
    }
}
