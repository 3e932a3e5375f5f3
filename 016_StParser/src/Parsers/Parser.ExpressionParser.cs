/*
 * Turns tokens into expression trees by recursive descent, with one method per precedence level.
 * The levels run from OR, the loosest, through XOR, AND, equality, comparison, additive,
 * multiplicative, power, range and unary, down to member access and primary operands. Each binary
 * level reads one operand, then loops while its operator is next, folding to the left, so every
 * chain associates left. All methods share the ParserState cursor: Peek looks ahead without
 * moving, while Skip and Consume move forward. The enclosing Parser supplies error recovery
 * through Synchronize and re-entry through ParseExpression. Each node takes its offset, line and
 * column from its leftmost part and a length that reaches the end of its rightmost part.
 */
using StParser.Expressions;
using StParser.Properties;
using System.Text.RegularExpressions;

namespace StParser.Parsers
{
    public partial class Parser
    {
        /// <summary>
        /// Nested in Parser so that it can call the parser's private static token helpers, such as
        /// Match, Skip, Consume and ConsumeIfPeekIs, without qualification.
        /// </summary>
        internal class ExpressionParser
        {
            /// <summary>
            /// The owning parser instance, needed for the instance members Synchronize and
            /// ParseExpression, which handle recovery and parenthesised sub-expressions.
            /// </summary>
            private readonly Parser _parser;

            public ExpressionParser(Parser parser)
            {
                _parser = parser;
            }

            /// <summary>
            /// Starts at the loosest level. A ParsingException from any level is not caught here
            /// but propagates to the caller; callers that want an InvalidExpression node instead go
            /// through Parser.ParseExpression.
            /// </summary>
            public IExpression Parse(ParserState state)
            {
                return Or(state);
            }

            /// <summary>
            /// Or -> XOR ( "OR" XOR )*
            /// </summary>
            /// <param name="state"></param>
            private IExpression Or(ParserState state)
            {
                // Worked fold: 'a OR b OR c' first builds Or(a, b) and then Or(Or(a, b), c),
                // taking the offset from a and the length from a's start to c's end.
                var expression = Xor(state);

                while (Match(state, TokenType.OrOperator))
                {
                    // The OR token carries nothing beyond its type, so it is skipped rather than
                    // kept; levels with several operators consume the token instead, because they
                    // need its type.
                    Skip(state);
                    var right = Xor(state);

                    expression = new OrExpression(
                        expression.Offset,
                        CalculateBinaryExpressionLength(expression, right),
                        expression.Line,
                        expression.Column,
                        left: expression,
                        right: right);
                }

                return expression;
            }

            /// <summary>
            /// XOR -> AND ( "XOR" AND )*
            /// </summary>
            /// <param name="state"></param>
            private IExpression Xor(ParserState state)
            {
                // Because Or calls Xor and Xor calls And, AND binds tighter than XOR, which binds
                // tighter than OR: 'a OR b AND c' yields Or(a, And(b, c)).
                var expression = And(state);

                while (Match(state, TokenType.XorOperator))
                {
                    Skip(state);
                    var right = And(state);

                    expression = new XorExpression(
                        expression.Offset,
                        CalculateBinaryExpressionLength(expression, right),
                        expression.Line,
                        expression.Column,
                        left: expression,
                        right: right);
                }

                return expression;
            }

            /// <summary>
            /// AND -> EQUALITY ( "AND" EQUALITY  )*
            /// </summary>
            /// <param name="state"></param>
            private IExpression And(ParserState state)
            {
                // Equality is the operand level, so 'a = 1 AND b = 2' groups as And(Equality(a,
                // 1), Equality(b, 2)) without parentheses.
                var expression = Equality(state);

                while (Match(state, TokenType.AndOperator))
                {
                    Skip(state);
                    var right = Equality(state);

                    expression = new AndExpression(
                        expression.Offset,
                        CalculateBinaryExpressionLength(expression, right),
                        expression.Line,
                        expression.Column,
                        left: expression,
                        right: right);
                }

                return expression;
            }

            /// <summary>
            /// EQUALITY -> COMPARISON ( ( "<>" | "=" ) COMPARISON  )*
            /// </summary>
            /// <param name="state"></param>
            private IExpression Equality(ParserState state)
            {
                var expression = Comparsion(state);

                while (Match(state, TokenType.NotEqualsOperator, TokenType.EqualsOperator))
                {
                    // The operator is consumed and kept because two operators share this level and
                    // the switch below needs its type. The default arm can be reached only if the
                    // Match list and the switch cases stop agreeing.
                    var op = Consume(state);
                    var right = Comparsion(state);

                    expression = op.Type switch
                    {
                        TokenType.EqualsOperator => new EqualityExpression(
                            expression.Offset,
                            CalculateBinaryExpressionLength(expression, right),
                            expression.Line,
                            expression.Column,
                            left: expression,
                            right: right),

                        TokenType.NotEqualsOperator => new NotEqualityExpression(
                            expression.Offset,
                            CalculateBinaryExpressionLength(expression, right),
                            expression.Line,
                            expression.Column,
                            left: expression,
                            right: right),

                        _ => throw new InvalidOperationException(),
                    };
                }

                return expression;
            }

            /// <summary>
            /// COMPARISON -> TERM ( ( ">" | "<" | ">=" | "<=" ) TERM  )*
            /// </summary>
            /// <param name="state"></param>
            private IExpression Comparsion(ParserState state)
            {
                // Comparison operands are additive terms, so 'a + 1 < b' compares the sum. A chain
                // such as 'a < b < c' folds to LesserThan(LesserThan(a, b), c).
                var expression = Term(state);

                while (Match(
                           state,
                           TokenType.LesserOperator,
                           TokenType.LesserOrEqualsOperator,
                           TokenType.GreaterOperator,
                           TokenType.GreaterOrEqualsOperator))
                {
                    var op = Consume(state);
                    var right = Term(state);

                    expression = op.Type switch
                    {
                        TokenType.LesserOperator => new LesserThanExpression(
                            expression.Offset,
                            CalculateBinaryExpressionLength(expression, right),
                            expression.Line,
                            expression.Column,
                            left: expression,
                            right: right),

                        TokenType.LesserOrEqualsOperator => new LesserOrEqualsThanExpression(
                            expression.Offset,
                            CalculateBinaryExpressionLength(expression, right),
                            expression.Line,
                            expression.Column,
                            left: expression,
                            right: right),

                        TokenType.GreaterOperator => new GreaterThanExpression(
                            expression.Offset,
                            CalculateBinaryExpressionLength(expression, right),
                            expression.Line,
                            expression.Column,
                            left: expression,
                            right: right),

                        TokenType.GreaterOrEqualsOperator => new GreaterOrEqualsThanExpression(
                            expression.Offset,
                            CalculateBinaryExpressionLength(expression, right),
                            expression.Line,
                            expression.Column,
                            left: expression,
                            right: right),
                        _ => throw new InvalidOperationException(),
                    };
                }

                return expression;
            }

            /// <summary>
            /// TERM -> FACTOR ( ( "-" | "+" ) FACTOR )*
            /// </summary>
            private IExpression Term(ParserState state)
            {
                // 'a - b + c' gives Addition(Subtraction(a, b), c), and 'a + b * c' gives
                // Addition(a, Multiplication(b, c)) because each operand comes from Factor.
                var expression = Factor(state);

                // Minus here is always binary: a leading minus never reaches this loop, because
                // Unary consumes it first, so 'a + -b' still works.
                while (Match(state, TokenType.Addition, TokenType.Minus))
                {
                    var op = Consume(state);
                    var right = Factor(state);

                    expression = op.Type switch
                    {
                        TokenType.Addition => new AdditionExpression(
                            expression.Offset,
                            CalculateBinaryExpressionLength(expression, right),
                            expression.Line,
                            expression.Column,
                            left: expression,
                            right: right),

                        TokenType.Minus => new SubtractionExpression(
                            expression.Offset,
                            CalculateBinaryExpressionLength(expression, right),
                            expression.Line,
                            expression.Column,
                            left: expression,
                            right: right),

                        _ => throw new InvalidOperationException(),
                    };
                }

                return expression;
            }

            /// <summary>
            /// FACTOR -> POWER ( ( "*" | "/" | "MOD" ) POWER )*
            /// </summary>
            /// <returns></returns>
            private IExpression Factor(ParserState state)
            {
                // MOD shares precedence with '*' and '/', so 'a * b MOD c' folds to
                // Modulo(Multiplication(a, b), c).
                var expression = Power(state);

                while (Match(state, TokenType.Multiplication, TokenType.Division, TokenType.ModOperator))
                {
                    var op = Consume(state);
                    var right = Power(state);

                    expression = op.Type switch
                    {
                        TokenType.Multiplication => new MultiplicationExpression(
                            expression.Offset,
                            CalculateBinaryExpressionLength(expression, right),
                            expression.Line,
                            expression.Column,
                            left: expression,
                            right: right),

                        TokenType.Division => new DivisionExpression(
                            expression.Offset,
                            CalculateBinaryExpressionLength(expression, right),
                            expression.Line,
                            expression.Column,
                            left: expression,
                            right: right),

                        TokenType.ModOperator => new ModuloExpression(
                            expression.Offset,
                            CalculateBinaryExpressionLength(expression, right),
                            expression.Line,
                            expression.Column,
                            left: expression,
                            right: right),

                        _ => throw new InvalidOperationException(),
                    };
                }

                return expression;
            }

            /// <summary>
            /// POWER ->  RANGE ("**" RANGE)* 
            /// </summary>
            /// <returns></returns>
            private IExpression Power(ParserState state)
            {
                // '**' folds to the left like every other level: '2 ** 3 ** 2' becomes
                // PowerOf(PowerOf(2, 3), 2).
                var expression = Range(state);

                while (Match(state, TokenType.Power))
                {
                    Skip(state);
                    var right = Range(state);

                    expression = new PowerOfExpression(
                        expression.Offset,
                        CalculateBinaryExpressionLength(expression, right),
                        expression.Line,
                        expression.Column,
                        left: expression,
                        right: right);
                }

                return expression;
            }

            /// <summary>
            /// RANGE -> UNARY ( ".." UNARY )*
            /// </summary>
            /// <param name="state"></param>
            private IExpression Range(ParserState state)
            {
                // Range binds tighter than every arithmetic operator, so '1..n + 1' parses as
                // Addition(Range(1, n), 1). An arithmetic bound needs parentheses to end up inside
                // the range.
                var expression = Unary(state);

                while (Match(state, TokenType.RangeOperator))
                {
                    Skip(state);
                    var right = Unary(state);

                    expression = new RangeExpression(
                        expression.Offset,
                        CalculateBinaryExpressionLength(expression, right),
                        expression.Line,
                        expression.Column,
                        left: expression,
                        right: right);
                }

                return expression;
            }

            /// <summary>
            /// UNARY -> ( "-" | "NOT" ) UNARY | DOT_ACCESS
            /// </summary>
            private IExpression Unary(ParserState state)
            {
                // The token is only peeked, so on the fallback path DotAccess sees it as the start
                // of its own operand. The local functions below capture it as the position of the
                // unary node.
                var token = Peek(state);

                // Consumes the minus and parses only a DotAccess operand, so the sign applies to
                // one operand together with its member access, as in '-a.b'.
                IExpression CreateNegation()
                {
                    Skip(state);
                    var expression = DotAccess(state);

                    // Literal operands are folded at parse time. '-5' yields a FloatExpression of
                    // -5 with length 1 + 1 = 2, starting at the minus, and a negated integer
                    // literal comes out as a float node as well. Any other operand is wrapped in a
                    // NegationExpression.
                    return expression switch
                    {
                        FloatExpression floatExpression => new FloatExpression(token.Offset, token.Length + expression.Length, token.Line, token.Column, -floatExpression.Value),
                        IntegerExpression integerExpression => new FloatExpression(token.Offset, token.Length + expression.Length, token.Line, token.Column, -integerExpression.Value),
                        _ => new NegationExpression(
                            token.Offset,
                            token.Length + expression.Length,
                            token.Line,
                            token.Column,
                            expression)
                    };
                }

                // NOT is never folded, and its operand is again a single DotAccess, so 'NOT a AND
                // b' is And(Not(a), b).
                IExpression CreateNotExpression()
                {
                    Skip(state);
                    var expr = DotAccess(state);
                    return new NotExpression(token.Offset, token.Length + expr.Length, token.Line, token.Column, expr);
                }

                var expression = token.Type switch
                {
                    TokenType.Minus => CreateNegation(),
                    TokenType.NotOperator => CreateNotExpression(),
                    _ => DotAccess(state)
                };

                return expression;
            }

            /// <summary>
            /// DOT_ACESS -> PRIMARY ( "." ( BIT_ACCESS | FUNCTION_INVOCATION | ARRAY_ACCESS ) | "." IDENTIFIER )*
            /// </summary>
            private IExpression DotAccess(ParserState state)
            {
                // The first token of the whole chain. The member nodes built below take their
                // offset, line, column and owner name from it rather than from primary.
                var initial = Peek(state);
                // Primary consumes the operand together with a call or index suffix directly after
                // it, as in 'f(x)' or 'arr[1]'.
                var primary = Primary(state);
                var expr = primary;
                // The loop runs once per dot in the chain. A member name is read only after the
                // first name; an invalid member returns at once.
                while (Match(state, TokenType.Dot))
                {
                    Skip(state);
                    // The member token is peeked, not consumed. Each helper skips it itself, and
                    // the guards use Parser.Peek(state, 2) to look at the token that follows the
                    // member.
                    var nextToken = Peek(state);

                    switch (nextToken.Type)
                    {
                        // Case order matters: once expr has been replaced by a member or bit node,
                        // a further identifier member, as in 'a.b.c', is rejected before any other
                        // identifier case is tried.
                        case TokenType.Identifier when expr != primary:
                            return CreateInvalidAccessByDotExpression(nextToken);
                        // 'Lib.Func(' becomes a call whose name joins owner and member with a dot,
                        // giving 'Lib.Func'.
                        case TokenType.Identifier when Parser.Peek(state, 2).Type == TokenType.OpenParenthesis:
                            expr = CreateLibraryFunctionInvocationExpression(nextToken);
                            break;
                        // 'fb.arr[' becomes an indexed access to a member array of the owner.
                        case TokenType.Identifier when Parser.Peek(state, 2).Type == TokenType.OpenBracket:
                            expr = CreateFunctionBlockArrayVariableAccess(nextToken);
                            break;
                        // A plain member becomes a variable access when the owner's name is found
                        // by the declaration scan below. Otherwise it becomes a system constant
                        // node.
                        case TokenType.Identifier when IsFunctionBlockOrVariableDeclared():
                            expr = FunctionBlockVariableAccess(nextToken);
                            break;
                        case TokenType.Identifier:
                            expr = SystemConstantAccess(nextToken);
                            break;
                        // A number after the dot is a bit index, as in 'x.3'. This case has no
                        // guard on expr, so 'x.1.2' nests one bit access in another.
                        case TokenType.NumberLiteral:
                            expr = BitAccess(nextToken);
                            break;
                        // Anything else after a dot, such as an operator or a literal, ends the
                        // chain with an error node.
                        default:
                            return CreateInvalidAccessByDotExpression(nextToken);
                    }
                }

                // Skips the member name so that CreateFunctionInvocationExpression, which itself
                // skips the open parenthesis, starts at '('. The node's position comes from the
                // member token.
                IExpression CreateLibraryFunctionInvocationExpression(Token nextToken)
                {
                    Skip(state);

                    return CreateFunctionInvocationExpression(
                        nextToken.Offset,
                        nextToken.Length,
                        nextToken.Line,
                        nextToken.Column,
                        initial.Value + "." + nextToken.Value,
                        state);
                }

                // Wraps the current expr, so the span runs from the start of the chain to the end
                // of the index: with x at offset 10 and '3' at offset 12 and length 1, the length
                // is 12 + 1 - 10 = 3.
                IExpression BitAccess(Token bitToken)
                {
                    Skip(state);
                    // When uint.TryParse rejects the literal, for example one with a fraction, the
                    // index falls back to -1 cast to uint rather than a parsed value.
                    var parsed = uint.TryParse(bitToken.Value, out var bitIndex);
                    var bitExpr = new IntegerExpression(bitToken.Offset, bitToken.Length, bitToken.Line, bitToken.Column, (uint)(parsed ? (int)bitIndex : -1));
                    expr = new BitAccessExpression(
                        expr.Offset,
                        bitExpr.Offset + bitExpr.Length - expr.Offset,
                        expr.Line,
                        expr.Column,
                        expr,
                        bitExpr);

                    return expr;
                }

                // Skips the member name and records owner and member names. The span runs from the
                // owner's first character to the member's last: owner at 4 and a member of length
                // 3 at 7 give 7 - 4 + 3 = 6.
                IExpression FunctionBlockVariableAccess(Token variable)
                {
                    Skip(state);

                    expr = new IdentifierVariableAccessByDotExpression(
                        initial.Offset,
                        variable.Offset - initial.Offset + variable.Length,
                        initial.Line,
                        initial.Column,
                        initial.Value,
                        variable.Value);
                    return expr;
                }

                // Skips both the member name and '[', then reads comma-separated indices up to
                // ']'. The span runs from the owner to the closing bracket, or to the token found
                // in its place when ']' is missing.
                IExpression CreateFunctionBlockArrayVariableAccess(Token variable)
                {
                    Skip(state, 2);

                    var (expressions, token) = ParseExpressionGroups(
                        TokenType.CloseBracket,
                        Resources.ProgramError_SymbolExpected + " ]",
                        state);


                    var identifierExpr = new VariableExpression(variable, variable.Value);

                    return new IdentifierArrayVariableAccessByDotExpression(
                        initial.Offset,
                        GetLengthFromTokenToToken(initial, token),
                        initial.Line,
                        initial.Column,
                        initial.Value,
                        identifierExpr,
                        expressions);
                }

                // Scans the whole token list, not only declarations in scope. Only the first
                // VarKeyword in the list is used, and the search covers the tokens after it up to
                // this chain's first token, stopping with false at the first EndVarKeyword. A
                // case-insensitive match on any token value in that window counts, so 'FB1' and
                // 'fb1' are the same name.
                bool IsFunctionBlockOrVariableDeclared()
                {
                    var varToken = state.Tokens.FirstOrDefault(item => item.Type == TokenType.VarKeyword);
                    if (varToken is null)
                    {
                        return false;
                    }

                    var index = state.Tokens.IndexOf(varToken) + 1;
                    var identifierIndex = state.Tokens.IndexOf(initial);
                    for (var i = index; i < identifierIndex; i++)
                    {
                        if (state.Tokens[i].Type == TokenType.EndVarKeyword)
                        {
                            return false;
                        }

                       if(string.Equals(state.Tokens[i].Value, initial.Value, StringComparison.InvariantCultureIgnoreCase))
                       {
                           return true;
                       }
                        
                    }

                    return false;
                }

                // Used when the declaration scan finds no match. It stores owner and member names
                // in a SystemConstantExpression, with the same span arithmetic as the variable
                // access.
                IExpression SystemConstantAccess(Token constant)
                {
                    Skip(state);

                    expr = new SystemConstantExpression(
                        initial.Offset,
                        constant.Offset - initial.Offset + constant.Length,
                        initial.Line,
                        initial.Column,
                        initial.Value,
                        constant.Value);
                    return expr;
                }


                // Replaces the whole chain with an error node anchored at initial. Synchronize
                // records the error at the offending token, skips to the next synchronization
                // token and consumes a semicolon found there; the caller then returns at once.
                IExpression CreateInvalidAccessByDotExpression(Token invalidToken)
                {
                    expr = new InvalidAccessByDotExpression(initial);

                    _parser.Synchronize(
                        new ParsingException(invalidToken),
                        state);

                    return expr;
                }

                return expr;
            }

            /// <summary>
            /// PRIMARY -> TRUE | FALSE | NUMBER | IDENTIFIER | ARRAY_ACCESS | FUNCTION_INVOCATION | GROUPING
            /// </summary>
            /// <param name="state"></param>
            private IExpression Primary(ParserState state)
            {
                // Only peeked; each branch consumes what it uses. An unexpected token throws at
                // that token, and callers turn the exception into an error entry.
                var token = Peek(state);

                IExpression ParseNumber()
                {
                    // Turning the literal's text into a node is left to NumberLiteralParser.
                    return NumberLiteralParser.Parse(Consume(state));
                }

                IExpression ParseBoolean(bool value)
                {
                    // Reassigns the captured token to the consumed one, which is the same token
                    // that was peeked.
                    token = Consume(state);
                    return new BooleanExpression(token.Offset, token.Length, token.Line, token.Column, value);
                }

                IExpression ParseIdentifier()
                {
                    // With the identifier consumed, the next token decides: '(' makes a call, '['
                    // an indexed access, and anything else a plain variable reference.
                    Skip(state);

                    return Peek(state).Type switch
                    {
                        TokenType.OpenParenthesis => CreateFunctionInvocationExpression(token.Offset, token.Length, token.Line, token.Column, token.Value, state),
                        TokenType.OpenBracket => CreateArrayInvocationExpression(token, state),
                        _ => new VariableExpression(token.Offset, token.Length, token.Line, token.Column, token.Value),
                    };
                }

                IExpression ParseGrouping()
                {
                    var start = Consume(state);
                    // Goes back through Parser.ParseExpression, which catches failures inside the
                    // parentheses and returns an InvalidExpression, so a broken inner expression
                    // does not abort the outer one.
                    var expression = _parser.ParseExpression(state);
                    // A missing ')' is recorded but not thrown. The span then ends at whichever
                    // token stands there, which is left unconsumed.
                    var end = ConsumeIfPeekIs(
                        TokenType.CloseParenthesis,
                        state,
                        Resources.ProgramError_SymbolExpected + " )");

                    return new GroupingExpression(start.Offset, GetLengthFromTokenToToken(start, end), start.Line, start.Column, expression);
                }

                var expr = token.Type switch
                {
                    TokenType.FalseLiteral => ParseBoolean(false),
                    TokenType.TrueLiteral => ParseBoolean(true),
                    TokenType.Identifier => ParseIdentifier(),
                    TokenType.NumberLiteral => ParseNumber(),
                    TokenType.OpenParenthesis => ParseGrouping(),
                    TokenType.TimeValue => ParseTimeValue(token, state),
                    TokenType.DateTimeValue => ParseDateTimeValue(token, state),
                    _ => throw new ParsingException(token)
                };

                return expr;
            }

            /// <summary>
            /// Turns a time literal token into its total in milliseconds.
            /// </summary>
            private static IExpression ParseTimeValue(Token token, ParserState state)
            {
                token = Consume(state);

                // Each unit has its own capture group, tried in the order ms, s, m, h, d. 'ms'
                // must come first: if 'm' were tried before it, '5ms' would be read as five
                // minutes followed by an 's' with no digits. Skip(1) drops group 0, the whole
                // match, which leaves only the five unit groups.
                var groups = Regex.Match(
                        token.Value,
                        "t#(?:([\\d]*ms)|([\\d]*s)|([\\d]*m)|([\\d]*h)|([\\d]*d))*",
                        RegexOptions.Compiled |
                        RegexOptions.Singleline |
                        RegexOptions.IgnoreCase)
                    .Groups
                    .Cast<Group>()
                    .Skip(1)
                    .ToArray();

                // The pattern also matches 't#' with no units at all, so a successful match alone
                // proves nothing; at least one unit group must have captured.
                if (groups.All(item => !item.Success))
                {
                    throw new ParsingException(token, Resources.ProgramError_TimeValueNotDefined);
                }

                // Splits a capture such as '30m' into its leading digits '30' and its unit 'm',
                // then adds that interval to the running sum.
                uint CalculateMs(uint sum, Group group)
                {
                    var value = new string(group.Value.TakeWhile(char.IsDigit).ToArray());
                    var unit = new string(group.Value.SkipWhile(char.IsDigit).ToArray());
                    return sum + CalcIntervalMs(value, unit);
                }

                uint CalcIntervalMs(string value, string unit)
                {
                    // The unit is lowercased because the pattern ignores case, so '2H' and '2h'
                    // agree. Worked example: 't#1h30m' captures '1h' and '30m', giving 3,600,000 +
                    // 1,800,000 = 5,400,000 ms.
                    return unit.ToLowerInvariant() switch
                    {
                        "d" => Ensure(value, Resources.ProgramError_DaysValueNotDefined) * 24 * 60 * 60 * 1000,
                        "h" => Ensure(value, Resources.ProgramError_HoursValueNotDefined) * 60 * 60 * 1000,
                        "m" => Ensure(value, Resources.ProgramError_MinutesValueNotDefined) * 60 * 1000,
                        "s" => Ensure(value, Resources.ProgramError_SecondsValueNotDefined) * 1000,
                        "ms" => Ensure(value, Resources.ProgramError_MsValueNotDefined),
                        _ => throw new NotSupportedException(),
                    };
                }

                // A unit with no digits before it, as in 't#ms', captures an empty value. That is
                // reported at the literal with the message for that unit.
                uint Ensure(string value, string errorMessage) =>
                    value == string.Empty ?
                        throw new ParsingException(token, errorMessage) :
                        Convert.ToUInt32(value);

                // Only groups that captured contribute. A unit written twice keeps only its last
                // capture, because Group.Value holds the final match of a repeated group, so
                // 't#1s2s' sums to 2000.
                return new TimeValueExpression(
                    token.Offset,
                    token.Length,
                    token.Line,
                    token.Column,
                    groups.Where(item => item.Success).Aggregate(0u, CalculateMs));
            }

            private static IExpression ParseDateTimeValue(Token token, ParserState state)
            {
                token = Consume(state);

                // The pattern requires a four-digit year, two-digit month and day, a one- or
                // two-digit hour, and two-digit minutes and seconds, separated by '-' and ':'.
                var match = Regex.Match(
                    token.Value,
                    "dt#([\\d]{4})-([\\d]{2})-([\\d]{2})-([\\d]{1,2}):([\\d]{2}):([\\d]{2})",
                    RegexOptions.Compiled |
                    RegexOptions.Singleline |
                    RegexOptions.IgnoreCase);

                if (!match.Success)
                {
                    throw new ParsingException(token, Resources.ProgramError_WrongDateTimeValueFormat);
                }

                // The six captured strings go to the converter as text. Range checks, such as a
                // month of 13, are left to the converter, whose error is placed at the literal.
                uint secondsSince2000;
                try
                {
                    secondsSince2000 = UnixDateTimeSince2000Converter.Instance.ConvertFrom(
                        match.Groups[1].Value,
                        match.Groups[2].Value,
                        match.Groups[3].Value,
                        match.Groups[4].Value,
                        match.Groups[5].Value,
                        match.Groups[6].Value);
                }
                catch (DateTimeOutOfRangeException e)
                {
                    // Rethrown with the literal's token so that the error is placed at the
                    // literal; only the converter's message is kept.
                    throw new DateTimeOutOfRangeException(token, e.Message);
                }


                return new DateTimeValueExpression(token.Offset, token.Length, token.Line, token.Column, secondsSince2000);
            }

            /// <summary>
            /// Entered with '[' as the next token after the identifier. It skips the bracket, reads
            /// the indices up to ']' and spans from the identifier to the closing token. 'a[i, j]'
            /// holds two index expressions and a VariableExpression for 'a'.
            /// </summary>
            private ArrayIndexInvocationExpression CreateArrayInvocationExpression(Token initial, ParserState state)
            {
                Skip(state);

                var (expressions, token) = ParseExpressionGroups(
                    TokenType.CloseBracket,
                    Resources.ProgramError_SymbolExpected + " ]",
                    state);
                var identifierExpr = new VariableExpression(initial, initial.Value);

                return new ArrayIndexInvocationExpression(
                    initial.Offset,
                    GetLengthFromTokenToToken(initial, token),
                    initial.Line,
                    initial.Column,
                    expressions,
                    identifierExpr);
            }

            /// <summary>
            /// Skips '(' and reads the argument list up to ')'. Position, length and the full name
            /// all come from the caller.
            /// </summary>
            private FunctionInvocationExpression CreateFunctionInvocationExpression(
                int offset,
                int length,
                int line,
                int column,
                string name,
                ParserState state)
            {
                Skip(state);

                var (arguments, token) = ParseExpressionGroups(
                    TokenType.CloseParenthesis,
                    Resources.ProgramError_SymbolExpected + " )",
                    state);

                return new FunctionInvocationExpression(offset, length, line, column, arguments, name);
            }

            /// <summary>
            /// Reads expressions until endingType is the next token, then consumes that closing
            /// token and returns the list together with it. Commas between items are skipped when
            /// present but are not required, so 'f(a b)' also yields two arguments.
            /// </summary>
            public (IEnumerable<IExpression> Expressions, Token Token) ParseExpressionGroups(
                TokenType endingType,
                string errorMessage,
                ParserState state)
            {
                var expressions = new List<IExpression>();

                try
                {
                    // An ending token that never arrives still ends the loop: at EoF Primary
                    // throws, the inner catch recovers and breaks, and the closing check below
                    // reports the missing symbol.
                    while (!Match(state, endingType))
                    {
                        try
                        {
                            expressions.Add(Parse(state));
                            if (Match(state, TokenType.Comma))
                            {
                                Skip(state);
                            }
                        }
                        catch (ParsingException e)
                        {
                            // Recovery here leaves a semicolon in place, since it may end the
                            // enclosing statement.
                            _parser.Synchronize(e, state, false);
                            break;
                        }
                    }

                    // A comma as the last consumed token means the list ended with a trailing
                    // comma, as in 'f(a,)'. The closing token is skipped, and the error is placed
                    // on the comma, which Previous then returns.
                    if (Current(state).Type == TokenType.Comma)
                    {
                        Skip(state);
                        throw new ParsingException(Previous(state), Resources.ParsingError_ArgumentIsExpected);
                    }

                    // A missing closing token is recorded without throwing; the returned token is
                    // then the unconsumed one found in its place.
                    var token = ConsumeIfPeekIs(endingType, state, errorMessage);
                    return (expressions, token);
                }
                catch (ParsingException e)
                {
                    // After an error the items read so far are still returned, together with the
                    // token last consumed once recovery has skipped to the next synchronization
                    // token.
                    _parser.Synchronize(e, state, false);
                    return (expressions, Current(state));
                }
            }

            /// <summary>
            /// One token ahead of Position; past the end of the list it returns the parser's shared
            /// EoF token.
            /// </summary>
            private static Token Peek(ParserState state)
            {
                return Parser.Peek(state, 1);
            }

            /// <summary>
            /// Span of a binary node, from the left operand's start to the right operand's end,
            /// whitespace included: 'a + b' with a at offset 0 and b at offset 4, length 1, gives 4
            /// - 0 + 1 = 5.
            /// </summary>
            private static int CalculateBinaryExpressionLength(IExpression left, IExpression right)
            {
                return right.Offset - left.Offset + right.Length;
            }
        }
    }
}
