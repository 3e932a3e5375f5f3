/*
 * Declares the parser's shared fields: one EoF token returned whenever lookahead runs past the
 * token list, the token types at which error recovery resumes, the token types that end a
 * statement body, and the expression parser instance.
 */
using StParser.Assignment;
using StParser.Expressions;
using StParser.Properties;
using StParser.Statements;
using StParser.Types;

namespace StParser.Parsers
{
    public partial class Parser
    {
        private static readonly Token _eof = new(0, 1, 0, Resources.EndOfFile, TokenType.EoF);

        /// <summary>
        /// Recovery stops before any of these: semicolons, keywords that open a statement or block,
        /// block-closing keywords and documentation lines.
        /// </summary>
        private static readonly TokenType[] _syncList =
            {
                TokenType.Semicolon, TokenType.FunctionKeyword,
                TokenType.FunctionBlockKeyword, TokenType.VarKeyword, TokenType.VarInputKeyword,
                TokenType.VarOutputKeyword, TokenType.ForKeyword, TokenType.WhileKeyword,
                TokenType.RepeatKeyword, TokenType.CaseKeyword, TokenType.IfKeyword,
                TokenType.ExitKeyword, TokenType.ReturnKeyword, TokenType.ContinueKeyword,
                TokenType.EndFunctionKeyword, TokenType.EndFunctionBlockKeyword,
                TokenType.EndCaseKeyword, TokenType.EndWhileKeyword, TokenType.EndIfKeyword,
                TokenType.EndForKeyword, TokenType.EndRepeatKeyword, TokenType.EndKeyword,
                TokenType.EndVarKeyword, TokenType.Documentation
            };

        /// <summary>
        /// ParseBody stops before any of these and leaves the token to the enclosing parser. The
        /// else-if, else and until keywords are included so that conditional and repeat statements
        /// can go on after a body.
        /// </summary>
        private static readonly TokenType[] _endBlockList =
            {
                TokenType.EoF, TokenType.EndKeyword, TokenType.EndFunctionKeyword,
                TokenType.EndIfKeyword, TokenType.ElseIfKeyword, TokenType.ElseKeyword,
                TokenType.EndCaseKeyword, TokenType.EndForKeyword, TokenType.EndWhileKeyword,
                TokenType.UntilKeyword, TokenType.EndRepeatKeyword, TokenType.EndFunctionBlockKeyword,
            };

        private readonly ExpressionParser _expressionParser;
    }
}
