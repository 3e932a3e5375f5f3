/*
 * Splits a source string into a flat list of Token values (keywords, identifiers, operators,
 * literals, comments and /// documentation markup), each carrying its start offset, line, column
 * and text. AnalyzeInput drives one loop over a TokenPosition that it passes by ref into every
 * Create* helper. Each helper advances that position so Offset rests on the last character it
 * used, and the loop then peeks at the character after it to choose the next helper. Peeks past
 * the end return '\0', which the loop turns into an EoF token that moves Offset to the input
 * length and ends the scan. Analyze runs this synchronously, while AnalyzeAsync runs it on the
 * thread pool and checks its token at the start of each loop pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using StParser.Properties;

namespace StParser;

/// <summary>
/// Holds no instance state; both public methods delegate to the static AnalyzeInput, so each call
/// works on its own position and token list.
/// </summary>
public class Lexer
{
    /// <summary>
    /// Returns the fully built list, so lexing happens here and not when the result is enumerated;
    /// this path cannot be cancelled.
    /// </summary>
    public IEnumerable<Token> Analyze(string input)
    {
        return AnalyzeInput(input);
    }

    /// <summary>
    /// Runs the same scan on the thread pool. A cancellation during the scan throws
    /// OperationCanceledException with the same token, so the task ends as cancelled; a token
    /// already cancelled before the work starts cancels the task without running it.
    /// </summary>
    public Task<IEnumerable<Token>> AnalyzeAsync(string input, CancellationToken cancellationToken)
        => Task.Run(() => AnalyzeInput(input, cancellationToken), cancellationToken);

    /// <summary>
    /// Cursor shared by all helpers. Offset is the index of the last character already used, not
    /// the next one to read. Column is 1-based for characters on a line and is 0 right after a line
    /// break or before the first character.
    /// </summary>
    private struct TokenPosition
    {
        public int Offset;
        public int Column;
        public int Line;

        public TokenPosition(int offset, int column, int line)
        {
            Offset = offset;
            Column = column;
            Line = line;
        }
    }

    private static IEnumerable<Token> AnalyzeInput(string input, CancellationToken cancellationToken = default)
    {
        // Offset -1 means nothing is used yet, so PeekNext reads index 0, and Column 0 makes the
        // first character column 1. For empty input PeekNext returns '\0' at once, one EoF token
        // is emitted at offset 0, column 1, and Offset becomes 0, which ends the loop.
        var tokenPosition = new TokenPosition(-1, 0, 1);

        // Looks ahead relative to the last used character: distance 1 is the character the switch
        // is examining, so 2 and 3 are the ones after it. The local function captures
        // tokenPosition, so it sees the position current at call time.
        bool WhenNextPositionIs(int currentPositionOffset, char[] compared)
        {
            var nextPosition = PeekAt(input, tokenPosition.Offset + currentPositionOffset);
            return compared.Contains(nextPosition);
        }

        var tokens = new List<Token>();

        // The loop ends only once a helper steps Offset onto input.Length, which is normally
        // CreateEndOfFileToken after PeekNext returned '\0'.
        while (tokenPosition.Offset < input.Length)
        {
            // Checked once per pass, that is per token, whitespace character or line break, not
            // inside long helpers such as comment scanning.
            if (cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
            var next = PeekNext(input, tokenPosition);

            switch (next)
            {
                // Line breaks come before the general whitespace case so that the line counter
                // advances.
                case '\r' or '\n':
                    MoveLexerToNextLine(input, ref tokenPosition);
                    break;
                case var _ when Char.IsWhiteSpace(next):
                    Consume(input, ref tokenPosition);
                    break;
                // Exactly three slashes start documentation; two, or four and more, fall through
                // to CreateDivisionOrComment as an ordinary line comment. Offset+1 is the '/'
                // being examined, so +2 to +4 are the second, third and fourth characters.
                case '/' when (
                                  PeekAt(input, tokenPosition.Offset + 2) == '/' &&
                                  PeekAt(input, tokenPosition.Offset + 3) == '/' &&
                                  PeekAt(input, tokenPosition.Offset + 4) != '/'):
                    tokens.AddRange(CreateDocumentationTokens(input, ref tokenPosition));
                    break;
                default:
                    // Order matters: the DT# and T# checks come before the letter case, otherwise
                    // 'T#5s' would lex as identifier 'T' followed by an unknown '#5s'. A 'dt' or
                    // 't' not followed by '#' stays an ordinary word.
                    var token = next switch
                    {
                        'D' or 'd' when WhenNextPositionIs(2, new[] { 'T', 't' }) && WhenNextPositionIs(3, new[] { '#' }) => CreateDateTimeValueToken(input, ref tokenPosition),
                        'T' or 't' when WhenNextPositionIs(2, new[] { '#' }) => CreateTimeValueToken(input, ref tokenPosition),
                        _ when char.IsLetter(next) => CreateLetterBasedToken(input, ref tokenPosition),
                        _ when char.IsDigit(next) => CreateNumberToken(input, ref tokenPosition),
                        _ => next switch
                        {
                            '+' => CreateSingleCharToken(TokenType.Addition, '+'.ToString(), ref tokenPosition),
                            '-' => CreateSingleCharToken(TokenType.Minus, '-'.ToString(), ref tokenPosition),
                            '/' => CreateDivisionOrComment(input, ref tokenPosition),
                            '*' => CreateMultiplyOrPowerToken(input, ref tokenPosition),
                            '=' => CreateEqualsOrOutAssignmentOperator(input, ref tokenPosition),
                            '<' => CreateLesserOperatorOrCloseTag(input, ref tokenPosition),
                            '>' => CreateGreaterOperator(input, ref tokenPosition),
                            ';' => CreateSingleCharToken(TokenType.Semicolon, ';'.ToString(), ref tokenPosition),
                            ':' => CreateColonOrAssignmentToken(input, ref tokenPosition),
                            '[' => CreateSingleCharToken(TokenType.OpenBracket, '['.ToString(), ref tokenPosition),
                            ']' => CreateSingleCharToken(TokenType.CloseBracket, ']'.ToString(), ref tokenPosition),
                            '(' => CreateCommentOrOpenParenthesisToken(input, ref tokenPosition),
                            ')' => CreateSingleCharToken(TokenType.CloseParenthesis, ')'.ToString(), ref tokenPosition),
                            ',' => CreateSingleCharToken(TokenType.Comma, ','.ToString(), ref tokenPosition),
                            '.' => CreateDotOrRangeToken(input, ref tokenPosition),
                            '&' => CreateSingleCharToken(TokenType.AndOperator, '&'.ToString(), ref tokenPosition),
                            '\0' => CreateEndOfFileToken(ref tokenPosition),
                            _ => CreateUnknownToken(input, ref tokenPosition)
                        }
                    };

                    // Each arm of the switch expression yields exactly one token; only
                    // documentation lines add several at once.
                    tokens.Add(token);
                    break;
            }
        }

        // A List is returned, so callers get a materialized sequence they can enumerate more than
        // once.
        return tokens;
    }

    /// <summary>
    /// Lexes the rest of a /// line into a Documentation token followed by RawString text and tag
    /// tokens. Each pass reads text up to '&lt;', then '&lt;', a name and '&gt;', optional text,
    /// then '&lt;/', a name and '&gt;'. Any other shape returns early, leaving the rest of the line
    /// for the main loop to lex as code. Example: '/// &lt;summary&gt;Adds&lt;/summary&gt;' gives
    /// '///', RawString ' ', '&lt;', 'summary', '&gt;', RawString 'Adds', CloseTag '&lt;/',
    /// 'summary', '&gt;'.
    /// </summary>
    private static IEnumerable<Token> CreateDocumentationTokens(string input, ref TokenPosition tokenPosition)
    {
        var tokens = new List<Token>
        {
            CreateDocumentationToken(input, ref tokenPosition)
        };

        // position only drives the loop test, which amounts to PeekNext: the loop stops when the
        // next character is a line break or the end of input.
        var position = tokenPosition.Offset;
        while (_endLineTokens.All(c => c != PeekAt(input, position + 1)))
        {
            // Captured before SkipUntil moves, so the RawString token records where the skipped
            // text began, one past the last used character.
            var skipFromPosition = new TokenPosition(tokenPosition.Offset + 1, tokenPosition.Column + 1, tokenPosition.Line);
            // Stops before '<' or a line end without using it and returns that character, so sc
            // tells which one ended the text.
            char sc = SkipUntil(_endLineTokens.Append('<').ToArray(), input, ref tokenPosition, out var chars);
            if (chars.Count > 0) tokens.Add(new Token(skipFromPosition.Offset, skipFromPosition.Line, skipFromPosition.Column, new string(chars.ToArray()), TokenType.RawString));
            if (sc != '<') return tokens;

            // Yields '<', or a CloseTag '</' when a closing tag comes first; nothing requires an
            // opening tag before a closing one.
            tokens.Add(CreateLesserOperatorOrCloseTag(input, ref tokenPosition));
            // SkipWhiteSpaces only passes spaces, so a tab before the tag name ends the markup
            // parse here.
            SkipWhiteSpaces(input, ref tokenPosition);
            if (!char.IsLetter(PeekNext(input, tokenPosition))) return tokens;

            // Tag names go through the keyword table too, so a tag named 'return' comes back as
            // ReturnKeyword rather than Identifier.
            tokens.Add(CreateLetterBasedToken(input, ref tokenPosition));
            SkipWhiteSpaces(input, ref tokenPosition);
            if (PeekNext(input, tokenPosition) != '>') return tokens;

            tokens.Add(CreateGreaterOperator(input, ref tokenPosition));
            // Text follows only when the next character is neither '<' nor a line end. Skip moves
            // Offset onto its first character because CreateRawStringToken starts reading at
            // Offset itself, unlike the other helpers.
            if (PeekNext(input, tokenPosition) != '<' && !_endLineTokens.Contains(PeekNext(input, tokenPosition)))
            {
                Skip(ref tokenPosition);
                var rawStringToken = CreateRawStringToken(input, ref tokenPosition, _endLineTokens.Append('<').ToArray());
                if (rawStringToken.Value.Length == 0) return tokens;

                tokens.Add(rawStringToken);
            }

            // Without a following '<' the text ran to the end of the line, so the line is
            // complete.
            if (PeekNext(input, tokenPosition) != '<') return tokens;

            tokens.Add(CreateLesserOperatorOrCloseTag(input, ref tokenPosition));
            SkipWhiteSpaces(input, ref tokenPosition);
            if (!char.IsLetter(PeekNext(input, tokenPosition))) return tokens;

            tokens.Add(CreateLetterBasedToken(input, ref tokenPosition));
            SkipWhiteSpaces(input, ref tokenPosition);
            if (PeekNext(input, tokenPosition) != '>') return tokens;

            // After a full element the loop repeats for more text or elements on the same line,
            // for example '<b>x</b> and <i>y</i>'.
            tokens.Add(CreateGreaterOperator(input, ref tokenPosition));

            position = tokenPosition.Offset;
        }

        return tokens;
    }

    /// <summary>
    /// Starts at Offset itself, not Offset+1, and stops before the first character in endChars,
    /// which needs '\0' so the scan ends at the end of input. Offset ends on the last text
    /// character: text 'Adds' starting at 13 stops the index at 17, count is 4, and Skip of 3
    /// leaves Offset at 16. With no text the position is unchanged and the value is empty.
    /// </summary>
    private static Token CreateRawStringToken(string input, ref TokenPosition tokenPosition, IReadOnlyCollection<char> endChars)
    {
        var streamStart = tokenPosition.Offset;
        var line = tokenPosition.Line;
        var column = tokenPosition.Column;

        var index = tokenPosition.Offset;
        for (; !endChars.Contains(PeekAt(input, index)); index++)
        {
        }

        var count = index == streamStart ? 0 : index - streamStart;
        Skip(ref tokenPosition, index == streamStart ? 0 : count - 1);
        return new Token(streamStart, line, column, input.Substring(streamStart, count), TokenType.RawString);
    }

    /// <summary>
    /// Steps onto the '.'; a second '.' makes a RangeOperator token at the first dot, so '1..5'
    /// relies on CreateNumberToken stopping before the dots.
    /// </summary>
    private static Token CreateDotOrRangeToken(string input, ref TokenPosition tokenPosition)
    {
        Skip(ref tokenPosition);
        return PeekNext(input, tokenPosition) switch
        {
            '.' => CreateRangeToken(ref tokenPosition),
            _ => new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, '.'.ToString(), TokenType.Dot)
        };
    }

    /// <summary>
    /// The '&gt;' token is built first because its position is the current Offset; a following '='
    /// replaces it with a '&gt;=' token at the same offset that also uses the '='.
    /// </summary>
    private static Token CreateGreaterOperator(string input, ref TokenPosition tokenPosition)
    {
        Skip(ref tokenPosition);
        var greaterToken = new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, '>'.ToString(), TokenType.GreaterOperator);
        return PeekNext(input, tokenPosition) switch
        {
            '=' => CreateGreaterOrEqualsToken(ref tokenPosition),
            _ => greaterToken
        };
    }

    /// <summary>
    /// Three two-character forms share the '&lt;' prefix: '&lt;=', '&lt;&gt;' for not-equals, and
    /// '&lt;/' for a documentation closing tag. Each is recorded at the '&lt;' with Offset left on
    /// the second character.
    /// </summary>
    private static Token CreateLesserOperatorOrCloseTag(string input, ref TokenPosition tokenPosition)
    {
        Skip(ref tokenPosition);
        var lesserToken = new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, '<'.ToString(), TokenType.LesserOperator);
        return PeekNext(input, tokenPosition) switch
        {
            '=' => CreateDoubleCharToken("<=", TokenType.LesserOrEqualsOperator, ref tokenPosition),
            '>' => CreateDoubleCharToken("<>", TokenType.NotEqualsOperator, ref tokenPosition),
            '/' => CreateDoubleCharToken("</", TokenType.CloseTag, ref tokenPosition),
            _ => lesserToken
        };
    }

    /// <summary>
    /// ':=' becomes assignment; any other following character leaves a lone Colon.
    /// </summary>
    private static Token CreateColonOrAssignmentToken(string input, ref TokenPosition tokenPosition)
    {
        Skip(ref tokenPosition);
        var colonToken = new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, ':'.ToString(), TokenType.Colon);
        return PeekNext(input, tokenPosition) switch
        {
            '=' => CreateAssignmentToken(ref tokenPosition),
            _ => colonToken
        };
    }

    /// <summary>
    /// '(*' opens a block comment; any other following character leaves a plain '(' token.
    /// </summary>
    private static Token CreateCommentOrOpenParenthesisToken(string input, ref TokenPosition tokenPosition)
    {
        Skip(ref tokenPosition);
        var openParenthesesToken = new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, '('.ToString(), TokenType.OpenParenthesis);
        return PeekNext(input, tokenPosition) switch
        {
            '*' => CreateMultilineCommentToken(input, ref tokenPosition),
            _ => openParenthesesToken
        };
    }

    /// <summary>
    /// Called with Offset on '('. The text excludes both '(*' and '*)' and may span lines; the
    /// token keeps the start line and the column of the first inner character. For '(*ab*)' at
    /// offset 0 the start is 2 and the loop ends with Offset on ')' at 5, so the length is 5 - 2 -
    /// 1 = 2, giving 'ab'. '(**)' yields an empty value, and in '(*)' the opener's '*' cannot close
    /// it.
    /// </summary>
    private static Token CreateMultilineCommentToken(string input, ref TokenPosition tokenPosition)
    {
        var offset = tokenPosition.Offset + 2;
        var line = tokenPosition.Line;
        var column = tokenPosition.Column + 2;

        Skip(ref tokenPosition);
        var nextChar = Consume(input, ref tokenPosition);
        while (nextChar != '\0')
        {
            // Only '\n' counts a line and resets the column; a preceding '\r' is just another
            // character. Column 0 becomes 1 on the next Consume.
            if (nextChar == '\n')
            {
                tokenPosition.Column = 0;
                tokenPosition.Line += 1;
                nextChar = Consume(input, ref tokenPosition);
                continue;
            }
            // The first '*)' ends the comment even if another '(*' appeared inside; nesting is not
            // counted.
            if (nextChar == '*' && PeekNext(input, tokenPosition) == ')')
            {
                Skip(ref tokenPosition);
                break;
            }

            nextChar = Consume(input, ref tokenPosition);
        }
        // Consume went one past the end. Stepping back leaves '\0' as the next character, so the
        // main loop still emits EoF, and leaves Offset on the comment's last character.
        if (nextChar == '\0')
        {
            --tokenPosition.Offset;
            --tokenPosition.Column;
        }

        // A closed comment ends with Offset on ')', so subtracting one drops the '*'; an unclosed
        // one ends on its last character, so adding one includes it. For unclosed '(*ab', Offset
        // is 3 and the length is 3 - 2 + 1 = 2, giving 'ab'.
        var valueLength = tokenPosition.Offset - offset + (nextChar == '\0' ? 1 : -1);
        var value = valueLength > 0
                        ? input.Substring(offset, valueLength)
                        : string.Empty;

        return new Token(offset, line, column, value, TokenType.Comment);
    }

    /// <summary>
    /// Skip comes first so the token's offset and column are those of the character itself.
    /// </summary>
    private static Token CreateSingleCharToken(TokenType type, string value, ref TokenPosition tokenPosition)
    {
        Skip(ref tokenPosition);
        return new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, value, type);
    }

    /// <summary>
    /// Called with Offset just before the 'T'. Takes letters, digits and '#' from the 'T' on, so
    /// 'T#5s;' yields TimeValue 'T#5s' and leaves Offset on 's'; any other character, including '.'
    /// or '_', ends the literal.
    /// </summary>
    private static Token CreateTimeValueToken(string input, ref TokenPosition tokenPosition)
    {
        var start = tokenPosition.Offset + 1;
        var startColumn = tokenPosition.Column + 1;
        var length = input.Skip(start).TakeWhile(item => Char.IsLetterOrDigit(item) || item == '#').Count();
        var value = input.Substring(start, length);
        Skip(ref tokenPosition, length);
        return new Token(start, tokenPosition.Line, startColumn, value, TokenType.TimeValue);
    }

    /// <summary>
    /// Works like CreateTimeValueToken but also accepts '-' and ':', so parts separated by them
    /// stay in one DateTimeValue token that starts at the 'D'.
    /// </summary>
    private static Token CreateDateTimeValueToken(string input, ref TokenPosition tokenPosition)
    {
        var start = tokenPosition.Offset + 1;
        var startColumn = tokenPosition.Column + 1;
        var length = input.Skip(start).TakeWhile(item => Char.IsLetterOrDigit(item) || item == '#' || item == '-' || item == ':').Count();
        var value = input.Substring(start, length);
        Skip(ref tokenPosition, length);
        return new Token(start, tokenPosition.Line, startColumn, value, TokenType.DateTimeValue);
    }

    /// <summary>
    /// The dispatch ensures the first character is a letter; after it, letters, digits and '_'
    /// continue the word. Keywords match ignoring case, so 'End_If' and 'END_IF' both give
    /// EndIfKeyword, and any other word is an Identifier. The token text keeps its original case.
    /// </summary>
    private static Token CreateLetterBasedToken(string input, ref TokenPosition tokenPosition)
    {
        var start = tokenPosition.Offset + 1;
        var startColumn = tokenPosition.Column + 1;
        while (Char.IsLetterOrDigit(PeekNext(input, tokenPosition)) || PeekNext(input, tokenPosition) == '_')
        {
            Skip(ref tokenPosition);
        }

        // Offset ends on the last word character, so the length is Offset - start + 1; 'var'
        // starting at 10 ends with Offset 12 and length 3.
        var value = input.Substring(start, tokenPosition.Offset - start + 1);
        // 'and' maps to AndOperator just like the '&' case in the main switch.
        var type = value.ToLower() switch
        {
            "program" => TokenType.ProgramKeyword,
            "begin" => TokenType.BeginKeyword,
            "end" => TokenType.EndKeyword,
            "function" => TokenType.FunctionKeyword,
            "end_function" => TokenType.EndFunctionKeyword,
            "function_block" => TokenType.FunctionBlockKeyword,
            "end_function_block" => TokenType.EndFunctionBlockKeyword,
            "array" => TokenType.ArrayKeyword,
            "true" => TokenType.TrueLiteral,
            "false" => TokenType.FalseLiteral,
            "and" => TokenType.AndOperator,
            "or" => TokenType.OrOperator,
            "not" => TokenType.NotOperator,
            "xor" => TokenType.XorOperator,
            "mod" => TokenType.ModOperator,
            "if" => TokenType.IfKeyword,
            "then" => TokenType.ThenKeyword,
            "elsif" => TokenType.ElseIfKeyword,
            "else" => TokenType.ElseKeyword,
            "end_if" => TokenType.EndIfKeyword,
            "case" => TokenType.CaseKeyword,
            "of" => TokenType.OfKeyword,
            "end_case" => TokenType.EndCaseKeyword,
            "while" => TokenType.WhileKeyword,
            "do" => TokenType.DoKeyword,
            "end_while" => TokenType.EndWhileKeyword,
            "repeat" => TokenType.RepeatKeyword,
            "until" => TokenType.UntilKeyword,
            "end_repeat" => TokenType.EndRepeatKeyword,
            "var" => TokenType.VarKeyword,
            "var_input" => TokenType.VarInputKeyword,
            "var_output" => TokenType.VarOutputKeyword,
            "end_var" => TokenType.EndVarKeyword,
            "for" => TokenType.ForKeyword,
            "to" => TokenType.ToKeyword,
            "by" => TokenType.ByKeyword,
            "end_for" => TokenType.EndForKeyword,
            "return" => TokenType.ReturnKeyword,
            "exit" => TokenType.ExitKeyword,
            "continue" => TokenType.ContinueKeyword,
            _ => TokenType.Identifier
        };

        return new Token(start, tokenPosition.Line, startColumn, value, type);
    }

    /// <summary>
    /// Reached for '/' only when the documentation pattern did not match; a second '/' at Offset+2
    /// makes a line comment.
    /// </summary>
    private static Token CreateDivisionOrComment(string input, ref TokenPosition tokenPosition)
    {
        if (PeekAt(input, tokenPosition.Offset + 2) != '/')
        {
            return CreateSingleCharToken(TokenType.Division, '/'.ToString(), ref tokenPosition);
        }

        return CreateSingleLineCommentToken(input, ref tokenPosition);
    }

    /// <summary>
    /// Relies on the caller having seen '///' at the next three positions; the token holds those
    /// three characters and Offset ends on the third slash.
    /// </summary>
    private static Token CreateDocumentationToken(string input, ref TokenPosition tokenPosition)
    {
        var start = tokenPosition.Offset + 1;
        var startColumn = tokenPosition.Column + 1;

        var value = input.Substring(start, 3);
        Skip(ref tokenPosition, 3);
        return new Token(start, tokenPosition.Line, startColumn, value, TokenType.Documentation);
    }

    /// <summary>
    /// Text starts after the two slashes at Offset+3 and runs up to, not including, the line break,
    /// which the main loop then handles. For '// x' at offset 0 the value is ' x', and a bare '//'
    /// at the end of input gives an empty value. With four slashes the extra two belong to the
    /// text.
    /// </summary>
    private static Token CreateSingleLineCommentToken(string input, ref TokenPosition tokenPosition)
    {
        var offset = tokenPosition.Offset + 3;
        var column = tokenPosition.Column + 3;
        Skip(ref tokenPosition, 2);
        while (PeekNext(input, tokenPosition) != '\r' && PeekNext(input, tokenPosition) != '\n' && PeekNext(input, tokenPosition) != '\0')
        {
            Skip(ref tokenPosition);
        }

        return new Token(offset, tokenPosition.Line, column, input.Substring(offset, tokenPosition.Offset - offset + 1), TokenType.Comment);
    }

    /// <summary>
    /// '**' is the power operator, recorded at the first '*' with Offset moved onto the second.
    /// </summary>
    private static Token CreateMultiplyOrPowerToken(string input, ref TokenPosition tokenPosition)
    {
        Skip(ref tokenPosition);
        if (PeekNext(input, tokenPosition) == '*')
        {
            var powerToken = new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, "**", TokenType.Power);
            Skip(ref tokenPosition);
            return powerToken;
        }

        return new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, "*", TokenType.Multiplication);
    }

    private static Token CreateUnknownToken(string input, ref TokenPosition tokenPosition)
    {
        var nextChar = PeekNext(input, tokenPosition);
        var start = tokenPosition.Offset + 1;
        var startColumn = tokenPosition.Column + 1;
        while (!Char.IsWhiteSpace(nextChar) && _knownTokens.All(item => item != nextChar))
        {
            Skip(ref tokenPosition);
            nextChar = PeekNext(input, tokenPosition);
        }

        var value = input.Substring(start, tokenPosition.Offset - start + 1);
        return new Token(start, tokenPosition.Line, startColumn, value, TokenType.Unknown);
    }

    /// <summary>
    /// Holds exactly the characters of the punctuation switch in AnalyzeInput plus '\0'; a new
    /// punctuation case missing from this list would be absorbed into a preceding unknown run.
    /// </summary>
    private static readonly char[] _knownTokens = new[] { '+', '-', '/', '*', '=', '<', '>', ';', ':', '[', ']', '(', ')', ',', '.', '&', '\0' };
    /// <summary>
    /// Reads digits with at most one '.' fraction and at most one exponent, which must carry a
    /// sign. '1.5e-3' steps through '1', '.', '5', 'e', '-' and '3' and ends as NumberLiteral
    /// '1.5e-3', while '1..5' stops before the range, giving '1' then '..'. A '.' followed by
    /// anything else, or an 'e' without a sign, ends the scan with an Unknown token of what was
    /// read: '1.x' gives Unknown '1', and '1e5' gives Unknown '1e'.
    /// </summary>
    private static Token CreateNumberToken(string input, ref TokenPosition tokenPosition)
    {
        var nextChar = PeekNext(input, tokenPosition);
        var startOriginal = tokenPosition.Offset + 1;

        // The length is measured from startOriginal, so callers pass it as originalPos too.
        string GetValue(int originalPos, int offset)
        {
            return input.Substring(originalPos, offset - startOriginal + 1);
        }

        var startOriginalPos = tokenPosition.Column + 1;

        var isNumber = Char.IsDigit(nextChar);
        var lastWasDot = false;
        var lastWasSpecialChar = false;
        // lastWasDot and lastWasSpecialChar are one-shot flags: once set, a second '.' or 'e' no
        // longer keeps the loop going, so it ends the number and is lexed separately.
        while (isNumber || (!lastWasDot && nextChar == '.') || (!lastWasSpecialChar && (nextChar == 'e' || nextChar == 'E')))
        {
            if (isNumber)
            {
                Skip(ref tokenPosition);
                nextChar = PeekNext(input, tokenPosition);
            }
            else if (!lastWasDot && nextChar == '.')
            {
                // Looks at the character after the '.', because the dot alone does not decide: a
                // digit continues the fraction, while another '.' means a range.
                var next = PeekAt(input, tokenPosition.Offset + 2);
                isNumber = Char.IsDigit(next);
                if (isNumber)
                {
                    Skip(ref tokenPosition);
                    lastWasDot = true;
                    // continue skips the recompute at the bottom, since isNumber already says the
                    // character after the dot is a digit.
                    continue;
                }

                if (next == '.')
                {
                    break;
                }

                return new Token(startOriginal, tokenPosition.Line, startOriginalPos, GetValue(startOriginal, tokenPosition.Offset), TokenType.Unknown);
            }
            else if (!lastWasSpecialChar && (nextChar == 'e' || nextChar == 'E'))
            {
                // The 'e' is taken before the sign is checked, so a failed exponent returns text
                // that includes it.
                Skip(ref tokenPosition);
                var next = PeekNext(input, tokenPosition);
                if (next == '+' || next == '-')
                {
                    Skip(ref tokenPosition);
                    lastWasSpecialChar = true;
                    nextChar = PeekNext(input, tokenPosition);
                }
                else return new Token(startOriginal, tokenPosition.Line, startOriginalPos, GetValue(startOriginal, tokenPosition.Offset), TokenType.Unknown);
            }

            isNumber = Char.IsDigit(nextChar);
        }

        return new Token(startOriginal, tokenPosition.Line, startOriginalPos, GetValue(startOriginal, tokenPosition.Offset), TokenType.NumberLiteral);
    }

    /// <summary>
    /// '=&gt;' becomes the output assignment operator; otherwise the token is '='.
    /// </summary>
    private static Token CreateEqualsOrOutAssignmentOperator(string input, ref TokenPosition tokenPosition)
    {
        Skip(ref tokenPosition);
        var normalToken = new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, '='.ToString(), TokenType.EqualsOperator);
        return PeekNext(input, tokenPosition) switch
        {
            '>' => CreateOutAssignmentToken(ref tokenPosition),
            _ => normalToken
        };
    }

    /// <summary>
    /// Advances like Skip so Offset reaches the input length and the main loop stops; the token
    /// text comes from the resource string.
    /// </summary>
    private static Token CreateEndOfFileToken(ref TokenPosition tokenPosition)
    {
        tokenPosition.Offset++;
        tokenPosition.Column++;

        return new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, Resources.EndOfFile, TokenType.EoF);
    }

    /// <summary>
    /// Returns the next unread character, or '\0' at or past the end, which serves as the
    /// end-of-input sentinel throughout.
    /// </summary>
    private static char PeekNext(string input, TokenPosition tokenPosition)
    {
        return input.Length <= (tokenPosition.Offset + 1) ? '\0' : input[tokenPosition.Offset + 1];
    }

    /// <summary>
    /// Absolute lookahead with the same '\0' past the end; callers add 2 or more to Offset to see
    /// beyond the next character.
    /// </summary>
    private static char PeekAt(string input, int fromPosition)
    {
        return input.Length <= fromPosition ? '\0' : input[fromPosition];
    }

    /// <summary>
    /// Advances first, then returns the character now at Offset, that is the one just used, or '\0'
    /// when the move went past the end.
    /// </summary>
    private static char Consume(string input, ref TokenPosition tokenPosition)
    {
        ++tokenPosition.Column;
        ++tokenPosition.Offset;
        return input.Length <= tokenPosition.Offset ? '\0' : input[tokenPosition.Offset];
    }

    /// <summary>
    /// Moves without bounds checks or line tracking, so it should only pass over characters on the
    /// current line; line breaks are counted by MoveLexerToNextLine and the block-comment loop.
    /// </summary>
    private static void Skip(ref TokenPosition tokenPosition, int count = 1)
    {
        tokenPosition.Column += count;
        tokenPosition.Offset += count;
    }
    /// <summary>
    /// Collects and passes characters until the next one is in untilSymbols, which is returned
    /// without being used; untilSymbols needs '\0' so the loop ends at the end of input.
    /// </summary>
    private static char SkipUntil(char[] untilSymbols, string input, ref TokenPosition tokenPosition, out List<char> skippedChars)
    {
        skippedChars = new List<char>();
        while (!untilSymbols.Contains(PeekNext(input, tokenPosition)))
        {
            skippedChars.Add(PeekNext(input, tokenPosition));
            Skip(ref tokenPosition);
        }

        return PeekNext(input, tokenPosition);
    }

    /// <summary>
    /// Skips only the space character; tabs and other whitespace stop it.
    /// </summary>
    private static void SkipWhiteSpaces(string input, ref TokenPosition tokenPosition)
    {
        while (PeekNext(input, tokenPosition) == ' ')
        {
            Skip(ref tokenPosition);
        }
    }

    /// <summary>
    /// Line-break characters plus the '\0' end sentinel, used as stop sets in documentation
    /// parsing.
    /// </summary>
    private static readonly char[] _endLineTokens = new[] { '\r', '\n', '\0' };

    /// <summary>
    /// Uses the break character; when it was not '\n', meaning '\r', one more character is passed
    /// over as the '\n' of a '\r\n' pair. The line count then rises and Column goes to 0, so the
    /// next character is column 1.
    /// </summary>
    private static void MoveLexerToNextLine(string input, ref TokenPosition tokenPosition)
    {
        if (Consume(input, ref tokenPosition) != '\n')
        {
            Skip(ref tokenPosition);
        }

        tokenPosition.Line += 1;
        tokenPosition.Column = 0;
    }

    /// <summary>
    /// The two-character helpers below share one pattern: called with Offset on the first
    /// character, they place the token there and Skip once, so Offset lands on the second.
    /// </summary>
    private static Token CreateRangeToken(ref TokenPosition tokenPosition)
    {
        var token = new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, "..", TokenType.RangeOperator);
        Skip(ref tokenPosition);
        return token;
    }

    private static Token CreateGreaterOrEqualsToken(ref TokenPosition tokenPosition)
    {
        var token = new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, ">=", TokenType.GreaterOrEqualsOperator);
        Skip(ref tokenPosition);
        return token;
    }

    private static Token CreateDoubleCharToken(string value, TokenType type, ref TokenPosition tokenPosition)
    {
        var token = new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, value, type);
        Skip(ref tokenPosition);
        return token;
    }

    private static Token CreateAssignmentToken(ref TokenPosition tokenPosition)
    {
        var token = new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, ":=", TokenType.AssignmentOperator);
        Skip(ref tokenPosition);
        return token;
    }
    private static Token CreateOutAssignmentToken(ref TokenPosition tokenPosition)
    {
        var token = new Token(tokenPosition.Offset, tokenPosition.Line, tokenPosition.Column, "=>", TokenType.OutAssignmentOperator);
        Skip(ref tokenPosition);
        return token;
    }
}
