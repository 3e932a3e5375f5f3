/*
 * Turns a TokenType into text that can be shown to a user. Keywords and operators map to their
 * fixed source spellings. Categories whose text varies, such as end of file, identifier, number
 * literal and raw string, map to resource strings. Unknown returns whatever token text the caller
 * supplies.
 */
using System;

namespace StParser
{
    /// <summary>
    /// Holds the extension method, so it can be called on any TokenType value, as in
    /// type.ToUserString().
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The optional tokenValue is read only for TokenType.Unknown, so
        /// ToUserString(TokenType.Unknown, "@") gives "@", while ToUserString(TokenType.Unknown)
        /// gives the empty default. Some arms give only a fixed prefix rather than the whole token.
        /// Comment and Documentation give "//" and "///", and TimeValue and DateTimeValue give "T#"
        /// and "DT#". The else-if keyword is spelled "elsif". Any enum value without an arm,
        /// including one added to TokenType later, throws NotImplementedException. A new token type
        /// therefore needs its own arm here before it can be shown this way.
        /// </summary>
        public static string ToUserString(this TokenType type, string tokenValue = "") => type switch
        {
            TokenType.Unknown => tokenValue,
            TokenType.EoF => Properties.Resources.EndOfFile,
            TokenType.Identifier => Properties.Resources.Identifier,
            TokenType.NumberLiteral => Properties.Resources.NumberLiteral,
            TokenType.ArrayKeyword => "array",
            TokenType.AssignmentOperator => ":=",
            TokenType.OpenParenthesis => "(",
            TokenType.CloseParenthesis => ")",
            TokenType.OpenBracket => "[",
            TokenType.CloseBracket => "]",
            TokenType.RangeOperator => "..",
            TokenType.Addition => "+",
            TokenType.Minus => "-",
            TokenType.Division => "/",
            TokenType.Multiplication => "*",
            TokenType.Power => "**",
            TokenType.ModOperator => "mod",
            TokenType.AndOperator => "and",
            TokenType.OrOperator => "or",
            TokenType.NotOperator => "not",
            TokenType.XorOperator => "xor",
            TokenType.GreaterOperator => ">",
            TokenType.GreaterOrEqualsOperator => ">=",
            TokenType.LesserOperator => "<",
            TokenType.LesserOrEqualsOperator => "<=",
            TokenType.EqualsOperator => "=",
            TokenType.NotEqualsOperator => "!=",
            TokenType.Semicolon => ";",
            TokenType.Dot => ".",
            TokenType.Colon => ":",
            TokenType.Comma => ",",
            TokenType.FalseLiteral => "false",
            TokenType.TrueLiteral => "true",
            TokenType.Comment => "//",
            TokenType.FunctionKeyword => "function",
            TokenType.EndFunctionKeyword => "end_function",
            TokenType.FunctionBlockKeyword => "function_block",
            TokenType.EndFunctionBlockKeyword => "end_function_block",
            TokenType.ProgramKeyword => "program",
            TokenType.BeginKeyword => "begin",
            TokenType.EndKeyword => "end",
            TokenType.TypeKeyword => "type",
            TokenType.EndTypeKeyword => "end_type",
            TokenType.VarKeyword => "var",
            TokenType.VarInputKeyword => "var_input",
            TokenType.EndVarKeyword => "end_var",
            TokenType.IfKeyword => "if",
            TokenType.ThenKeyword => "then",
            TokenType.ElseIfKeyword => "elsif",
            TokenType.ElseKeyword => "else",
            TokenType.EndIfKeyword => "end_if",
            TokenType.CaseKeyword => "case",
            TokenType.OfKeyword => "of",
            TokenType.EndCaseKeyword => "end_case",
            TokenType.ExitKeyword => "exit",
            TokenType.ContinueKeyword => "continue",
            TokenType.ReturnKeyword => "return",
            TokenType.WhileKeyword => "while",
            TokenType.DoKeyword => "do",
            TokenType.EndWhileKeyword => "end_while",
            TokenType.RepeatKeyword => "repeat",
            TokenType.UntilKeyword => "until",
            TokenType.EndRepeatKeyword => "end_repeat",
            TokenType.ForKeyword => "for",
            TokenType.ToKeyword => "to",
            TokenType.ByKeyword => "by",
            TokenType.EndForKeyword => "end_for",
            TokenType.OutAssignmentOperator => "=>",
            TokenType.VarOutputKeyword => "var_output",
            TokenType.Documentation => "///",
            TokenType.CloseTag => "</",
            TokenType.RawString => Properties.Resources.String,
            TokenType.TimeValue => "T#",
            TokenType.DateTimeValue => "DT#",
            _ => throw new NotImplementedException(),
        };
    }
}
