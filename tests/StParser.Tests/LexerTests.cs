/*
 * Runs the structured-text lexer over short sources and checks each token's type, text, zero-based
 * offset and one-based line and column. The cases cover line breaks, time and date-time literals,
 * documentation lines split into tags and text, and comments with unknown tokens. They also cover
 * multi-character operators, unclosed comments, malformed numbers, and cancellation of the
 * asynchronous entry point.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using StParser;
using Xunit;

namespace StParser.Tests
{
    public class LexerTests
    {
        /// <summary>
        /// The token sequence is materialized so tests can index into it and read its last element.
        /// </summary>
        private static Token[] Lex(string source) => new Lexer().Analyze(source).ToArray();

        /// <summary>
        /// Packing the five fields into a tuple lets a whole token be compared in one equality
        /// check.
        /// </summary>
        private static (TokenType Type, string Value, int Offset, int Line, int Column) Shape(Token token) =>
            (token.Type, token.Value, token.Offset, token.Line, token.Column);

        [Fact]
        public void Analyze_GivesZeroBasedOffsetsAndOneBasedLinesAndColumns()
        {
            var tokens = Lex("x := 1.5e-3;\r\n  IF a<>b THEN\n");

            Assert.Equal(new[]
            {
                (TokenType.Identifier, "x", 0, 1, 1),
                (TokenType.AssignmentOperator, ":=", 2, 1, 3),
                (TokenType.NumberLiteral, "1.5e-3", 5, 1, 6),
                (TokenType.Semicolon, ";", 11, 1, 12),
                (TokenType.IfKeyword, "IF", 16, 2, 3),
                (TokenType.Identifier, "a", 19, 2, 6),
                (TokenType.NotEqualsOperator, "<>", 20, 2, 7),
                (TokenType.Identifier, "b", 22, 2, 9),
                (TokenType.ThenKeyword, "THEN", 24, 2, 11),
                (TokenType.EoF, tokens.Last().Value, 29, 3, 1),
            }, tokens.Select(Shape));
        }

        [Fact]
        public void Analyze_ReadsTimeAndDateTimeLiteralsAsOneToken()
        {
            // The literals keep their #, digits, dashes and colons in one token: T#1h30m starts at
            // offset 5 and dt#... at offset 19, and the following semicolon is a separate token.
            var tokens = Lex("t := T#1h30m; d := dt#2020-01-02-3:04:05;");

            Assert.Equal((TokenType.TimeValue, "T#1h30m", 5, 1, 6), Shape(tokens[2]));
            Assert.Equal((TokenType.DateTimeValue, "dt#2020-01-02-3:04:05", 19, 1, 20), Shape(tokens[6]));
            Assert.Equal(TokenType.Semicolon, tokens[7].Type);
        }

        [Fact]
        public void Analyze_SplitsADocumentationLineIntoTagsAndText()
        {
            // After /// the rest of the line is read as raw text broken by tags: the single space
            // before < is its own RawString, and </ is one CloseTag token.
            var tokens = Lex("/// <summary>Counts up</summary>\nx");

            Assert.Equal(new[]
            {
                (TokenType.Documentation, "///", 0, 1, 1),
                (TokenType.RawString, " ", 3, 1, 4),
                (TokenType.LesserOperator, "<", 4, 1, 5),
                (TokenType.Identifier, "summary", 5, 1, 6),
                (TokenType.GreaterOperator, ">", 12, 1, 13),
                (TokenType.RawString, "Counts up", 13, 1, 14),
                (TokenType.CloseTag, "</", 22, 1, 23),
                (TokenType.Identifier, "summary", 24, 1, 25),
                (TokenType.GreaterOperator, ">", 31, 1, 32),
                (TokenType.Identifier, "x", 33, 2, 1),
            }, tokens.Take(10).Select(Shape));
        }

        [Fact]
        public void Analyze_DocumentationLineEndingWithATagEndsItsLineAndTheInput()
        {
            // No empty text token follows the closing >, so x is the sixth token at offset 14,
            // right after the \n at 13.
            Assert.Equal((TokenType.Identifier, "x", 14, 2, 1), Shape(Lex("/// <summary>\nx")[5]));
            Assert.Equal(TokenType.EoF, Lex("/// <summary>").Last().Type);
        }

        [Fact]
        public void Analyze_CommentsAndUnknownTokensRecordWhereTheirTextStarts()
        {
            // A comment token's text drops its delimiters and its offset points past them: " note"
            // starts at 4 after // at 2, and " one\ntwo " starts at 12 after (* at 10.
            var tokens = Lex("a // note\n(* one\ntwo *) $q b");

            Assert.Equal(new[]
            {
                (TokenType.Identifier, "a", 0, 1, 1),
                (TokenType.Comment, " note", 4, 1, 5),
                (TokenType.Comment, " one\ntwo ", 12, 2, 3),
                (TokenType.Unknown, "$q", 24, 3, 8),
                (TokenType.Identifier, "b", 27, 3, 11),
            }, tokens.Take(5).Select(Shape));
        }

        [Fact]
        public void Analyze_PowerOperatorStartsAtItsFirstStar()
        {
            Assert.Equal((TokenType.Power, "**", 2, 1, 3), Shape(Lex("a ** b")[1]));
        }

        [Fact]
        public void Analyze_UnclosedCommentKeepsItsTextToTheEndAndTheEndOfFileItsColumn()
        {
            // With no closing *), the comment runs to the end of the input and the end-of-file
            // token follows at offset 7, column 8.
            var tokens = Lex("x (*abc");

            Assert.Equal((TokenType.Comment, "abc", 4, 1, 5), Shape(tokens[1]));
            Assert.Equal((TokenType.EoF, tokens[2].Value, 7, 1, 8), Shape(tokens[2]));
        }

        [Theory]
        [InlineData("x := 12e5;", "12e")]
        [InlineData("x := 12.y;", "12")]
        public void Analyze_MalformedNumberIsAnUnknownTokenAtItsFirstDigit(string source, string value)
        {
            // The malformed number is the third token, after x and :=, so its first digit is at
            // offset 5, column 6.
            var token = Lex(source)[2];

            Assert.Equal((TokenType.Unknown, value, 5, 1, 6), Shape(token));
        }

        [Fact]
        public async Task AnalyzeAsync_CanceledBeforeItStarts_EndsCanceled()
        {
            var cancellation = new CancellationTokenSource();
            cancellation.Cancel();

            // The token is canceled before the call, so no work runs; ThrowsAnyAsync also accepts
            // derived exception types such as TaskCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => new Lexer().AnalyzeAsync("x := 1;", cancellation.Token));
        }
    }
}
