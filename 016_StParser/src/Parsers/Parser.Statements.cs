/*
 * Drives the statement level of the parser. A top-level loop reads statements one after another
 * and dispatches on each one's first token; each statement parser reads its keywords and hands
 * expressions to the expression parser. Errors do not stop a parse: most are recorded in
 * ParserState and recovered by Synchronize, which skips to the next semicolon, block keyword or
 * documentation token, so a bad statement costs only itself. Block bodies are read by ParseBody up
 * to an end-of-block token, and the enclosing parser then checks for its own closing keyword. The
 * token helpers at the end set the cursor rules that every method relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StParser.Expressions;
using StParser.Properties;
using StParser.Assignment;
using StParser.Statements;
using StParser.Types;

namespace StParser.Parsers
{
    public partial class Parser
    {
        public Parser()
        {
            // The expression parser keeps a reference back to this instance for recovery and for
            // parenthesised expressions.
            _expressionParser = new ExpressionParser(this);
        }

        public ParseSyntaxTree Parse(IList<Token> tokens, string sourceCode) => 
            ParseByTokens(tokens, sourceCode);
       

        /// <summary>
        /// The cancellation token stops the task from starting and is also passed into
        /// ParseByTokens, so a running parse is interrupted.
        /// </summary>
        public Task<ParseSyntaxTree> ParseAsync(IList<Token> tokens, string sourceCode, CancellationToken cancellationToken) =>
            Task.Run(
                () => ParseByTokens(tokens, sourceCode, cancellationToken),
                cancellationToken);

        /// <summary>
        /// Each iteration consumes a statement's first token before calling ParseStatement, so
        /// every statement parser is entered with its keyword or leading identifier already
        /// consumed and passed in as token.
        /// </summary>
        private ParseSyntaxTree ParseByTokens(IList<Token> tokens, string sourceCode, CancellationToken cancellationToken = default)
        {
            // -1 means nothing has been consumed, so Peek returns the first token.
            var state = new ParserState(-1, tokens);
            var statements = new List<IStatement>();

            var token = Peek(state);
            while (!IsAtEnd(token))
            {
                // Cancellation is checked only between top-level statements, so one large block is
                // not interrupted partway.
                cancellationToken.ThrowIfCancellationRequested();
                Skip(state);

                try
                {
                    // statements is passed along so that function and function-block parsers can
                    // take over the documentation lines collected before them.
                    var statement = ParseStatement(token, state, statements);
                    statements.Add(statement);
                }
                catch (ParsingException e)
                {
                    // A failed statement is recorded and dropped, and parsing resumes at the next
                    // synchronization token.
                    Synchronize(e, state);
                }

                token = Peek(state);
            }

            // Errors travel with the tree instead of being thrown, so a result exists even for
            // broken input.
            return new ParseSyntaxTree(statements, state.Errors, sourceCode);
        }

        /// <summary>
        /// Dispatches on the consumed first token. The same table serves the top level, block
        /// bodies, case branches and var blocks, so a statement kind is parsed wherever it appears
        /// and rejecting it is up to the caller, as ParseVariablesBlock does.
        /// </summary>
        private IStatement ParseStatement(
            Token token,
            ParserState state,
            IList<IStatement> additionalStatements) =>
            token.Type switch
            {
                TokenType.ProgramKeyword => ParseProgram(token, state),
                TokenType.BeginKeyword => ParseProgramBlock(token, state),
                TokenType.FunctionKeyword => ParseFunction(token, state, additionalStatements),
                TokenType.FunctionBlockKeyword => ParseFunctionBlock(token, state, additionalStatements),
                TokenType.VarKeyword or TokenType.VarInputKeyword or TokenType.VarOutputKeyword => ParseVariablesBlock(token, state),
                TokenType.Identifier => ParseDeclarationOrAssignment(token, state, additionalStatements),
                TokenType.IfKeyword => ParseIfStatement(token, state),
                TokenType.WhileKeyword => ParseWhileStatement(token, state),
                TokenType.RepeatKeyword => ParseRepeatStatement(token, state),
                TokenType.ForKeyword => ParseForStatement(token, state),
                TokenType.CaseKeyword => ParseCaseOfStatement(token, state),
                TokenType.ExitKeyword => ParseExitStatement(token, state),
                TokenType.ContinueKeyword => ParseContinueStatement(token, state),
                TokenType.ReturnKeyword => ParseReturnStatement(token, state),
                TokenType.Semicolon => ParseEmptyStatement(token),
                TokenType.Documentation => ParseDocumentation(token, state),
                _ => throw new ParsingException(token),
            };

        /// <summary>
        /// Reads the tags on one documentation line. Each tag is '&lt;', a name and '&gt;', then an
        /// optional raw value, a closing-tag token, the same name and '&gt;'. A good tag becomes a
        /// DocumentationStatement; a malformed one reports an error, skips the rest of the line and
        /// becomes an InvalidDocumentationStatement. The loop runs while tokens remain on the line,
        /// and the returned statement spans the whole line.
        /// </summary>
        private DocumentationLineStatement ParseDocumentation(Token token, ParserState state)
        {
            var tokenInLineLine = token.Line;
            var result = new List<IStatement>();

            // The invalid statement's text runs from the tag's '<' up to the first token after the
            // skipped part of the line.
            void SkipLineWithError(Token invalidToken, string expectedSymbol, Token initial)
            {
                state.AddError(invalidToken, $"{Resources.ProgramError_UnknownToken} {invalidToken.Value}. {Resources.ProgramError_SymbolExpected} {expectedSymbol}");
                SkipLine();
                var invalidDoc = new Token(initial.Offset, initial.Line, initial.Column, GetValueFromTokenToToken(initial, Peek(state), state), TokenType.Unknown);
                result.Add(new InvalidDocumentationStatement(invalidDoc));
            }

            void SkipLine()
            {
                // Skips by the line of Current, not of the offending token. When the offending
                // token already sits on the next line, nothing of that line is consumed.
                var skipLine = Current(state).Line;

                while (Peek(state).Line == skipLine)
                {
                    Skip(state);
                }
            }

            var nextToken = Peek(state);
            while (nextToken.Line == tokenInLineLine && nextToken.Type != TokenType.EoF)
            {
                // Finds the next '<' on this line without consuming it; any tokens before it on
                // the line are skipped. null means no more tags remain on the line.
                nextToken = SkipUntilInOneLine(state, TokenType.LesserOperator);
                if (nextToken == null) break;
                var start = nextToken;
                tokenInLineLine = nextToken.Line;

                Skip(state);
                nextToken = Peek(state);
                // Each check also requires the same line, so a tag cannot continue onto the next
                // line.
                if (nextToken.Type != TokenType.Identifier || nextToken.Line != tokenInLineLine)
                {
                    SkipLineWithError(nextToken, TokenType.Identifier.ToUserString(), start);
                    continue;
                }

                var docName = nextToken.Value;

                Skip(state);
                nextToken = Peek(state);

                if (nextToken.Type != TokenType.GreaterOperator || nextToken.Line != tokenInLineLine)
                {
                    SkipLineWithError(nextToken, TokenType.GreaterOperator.ToUserString(), start);
                    continue;
                }

                Skip(state);
                var docValueToken = Peek(state);
                // The value is optional. If the closing tag follows '>' directly, an empty
                // RawString token is built at the '>' position and nothing is consumed, so the
                // closing-tag check still sees the closing tag.
                if (docValueToken.Type == TokenType.RawString)
                {
                    Skip(state);
                }
                else if (docValueToken.Type == TokenType.CloseTag)
                {
                    docValueToken = new Token(nextToken.Offset, nextToken.Line, nextToken.Column,string.Empty , TokenType.RawString);
                }
                else if (docValueToken.Line != tokenInLineLine)
                {
                    // A value on another line is an error. Any other token on this line is left to
                    // the closing-tag check, which then reports it.
                    SkipLineWithError(docValueToken, TokenType.RawString.ToUserString(), start);
                    continue;
                }

                var closeTag = Peek(state);
                if (closeTag.Type != TokenType.CloseTag || closeTag.Line != tokenInLineLine)
                {
                    SkipLineWithError(closeTag, TokenType.CloseTag.ToUserString(), start);
                    continue;
                }

                Skip(state);
                nextToken = Peek(state);
                if (nextToken.Type != TokenType.Identifier || nextToken.Line != tokenInLineLine)
                {
                    SkipLineWithError(nextToken, TokenType.Identifier.ToUserString(), start);
                    continue;
                }
                Skip(state);
                // Names are compared exactly, case included: a tag opened as 'Note' and closed as
                // 'note' is reported with 'Note' as the expected symbol.
                if (!string.Equals(docName, nextToken.Value, StringComparison.Ordinal))
                {
                    SkipLineWithError(nextToken, docName, start);
                    continue;
                }

                nextToken = Peek(state);
                if (nextToken.Type != TokenType.GreaterOperator || nextToken.Line != tokenInLineLine)
                {
                    SkipLineWithError(nextToken, TokenType.GreaterOperator.ToUserString(), start);
                    continue;
                }
                Skip(state);

                nextToken = Peek(state);
                // The tag's own text is joined from token values, from its '<' up to the token
                // after the final '>'.
                var docValue = GetValueFromTokenToToken(start, nextToken,state);
                var docToken = new Token(start.Offset, start.Line, start.Column, docValue, TokenType.Documentation);
                result.Add(new DocumentationStatement(docName, docValueToken.Value, docToken));
            }

            // Spans the whole line, from the documentation token up to the first token after
            // everything consumed.
            var documentation = new Token(token.Offset, token.Line, token.Column, GetValueFromTokenToToken(token, Peek(state), state), TokenType.Documentation);
            return new DocumentationLineStatement(documentation, documentation, result);
        }

        private ExitStatement ParseExitStatement(Token initial, ParserState state)
        {
            // A missing semicolon is recorded rather than thrown, so the statement is built either
            // way.
            TryConsumeSemicolon(state);
            return new ExitStatement(initial);
        }

        private ContinueStatement ParseContinueStatement(Token initial, ParserState state)
        {
            TryConsumeSemicolon(state);
            return new ContinueStatement(initial);
        }

        private ReturnStatement ParseReturnStatement(Token initial, ParserState state)
        {
            TryConsumeSemicolon(state);
            return new ReturnStatement(initial);
        }

        /// <summary>
        /// Expects a name, a body, the end keyword, a dot and then the end of input. Every missing
        /// piece is recorded and parsing goes on; the span ends at the dot, or at the token found
        /// in its place.
        /// </summary>
        private ProgramStatement ParseProgram(Token initial, ParserState state)
        {
            var name = ConsumeIfPeekIs(TokenType.Identifier, state);
            var children = ParseBody(state);
            ConsumeIfPeekIs(TokenType.EndKeyword, state);
            var end = ConsumeIfPeekIs(TokenType.Dot, state);
            ConsumeIfPeekIs(TokenType.EoF, state);

            return new ProgramStatement(
                    initial.Offset,
                    GetLengthFromTokenToToken(initial, end),
                    initial.Line,
                    initial.Column,
                    name,
                    name.Value,
                    children);
        }

        private ProgramBlockStatement ParseProgramBlock(Token initial, ParserState state)
        {
            // Only the body is read. The token that ended it is left for the caller and just marks
            // the span's end.
            var children = ParseBody(state);

            return new ProgramBlockStatement(
                initial.Offset,
                GetLengthFromTokenToToken(initial, Peek(state)),
                initial.Line,
                initial.Column,
                initial,
                children);
        }

        private static EmptyStatement ParseEmptyStatement(Token token)
        {
            return new EmptyStatement(token);
        }

        /// <summary>
        /// Selector expression, the of keyword, labelled branches, an optional else and the
        /// end-case keyword. A ParsingException anywhere inside, such as a branch that does not
        /// start with a number literal, abandons the whole statement: the error is recorded, tokens
        /// are consumed through the next end-case, end-function or EoF token, and an EmptyStatement
        /// is returned.
        /// </summary>
        private IStatement ParseCaseOfStatement(Token initial, ParserState state)
        {
            try
            {
                var expression = ParseExpression(state);

                ConsumeIfPeekIs(TokenType.OfKeyword, state, Resources.ProgramError_KeywordIsExpected + " of");

                // ParseCases is a lazy iterator; ToList runs it here, inside the try, so its
                // exceptions reach the catch below.
                var cases = ParseCases().ToList();
                // A case statement with no branches at all is reported at the token after of, but
                // not thrown.
                if (!cases.Any())
                {
                    state.AddError(Peek(state), Resources.ProgramError_NumberIsExpected);
                }

                var @else = ParseElse();
                var end = ConsumeIfPeekIs(TokenType.EndCaseKeyword, state);

                return new CaseOfStatement(
                    initial.Offset,
                    GetLengthFromTokenToToken(initial, end),
                    initial.Line,
                    initial.Column,
                    initial,
                    expression,
                    cases,
                    @else);

                IEnumerable<CaseStatement> ParseCases()
                {
                    // Every branch must begin with a number literal; a label that starts with an
                    // identifier or a minus sign throws.
                    while (!Match(state, TokenType.EndCaseKeyword, TokenType.ElseKeyword, TokenType.EoF))
                    {
                        if (!Match(state, TokenType.NumberLiteral))
                        {
                            throw new ParsingException(Peek(state), Resources.ProgramError_NumberIsExpected);
                        }

                        yield return ParseCase();
                    }
                }

                CaseStatement ParseCase()
                {
                    // The next token, that is the first label. Position has not moved past the
                    // token before it yet.
                    var caseNumberToken = Peek(state);
                    var expressions = new List<IExpression>();

                    // Labels are comma-separated expressions up to ':'. '1, 3..5:' gives two
                    // labels, the literal 1 and a range from 3 to 5.
                    while (!Match(state, TokenType.Colon, TokenType.ElseKeyword, TokenType.EndCaseKeyword, TokenType.EndFunctionKeyword, TokenType.EoF))
                    {
                        var expr = ParseExpression(state);
                        // A label that failed to parse is fatal for the whole statement, unlike
                        // other places where an InvalidExpression is kept.
                        if (expr is InvalidExpression)
                        {
                            throw new ParsingException(expr, Resources.ProgramError_CaseNumberExpexted);
                        }

                        expressions.Add(expr);

                        if (Match(state, TokenType.Comma))
                        {
                            Skip(state);
                            // A trailing comma before ':' is reported; the loop then stops at the
                            // colon as usual.
                            if (Peek(state).Type == TokenType.Colon)
                            {
                                state.AddError(Peek(state), Resources.ProgramError_CaseNumberExpexted);
                            }
                        }
                    }

                    ConsumeIfPeekIs(TokenType.Colon, state);

                    var body = new List<IStatement>();

                    // The branch body runs until a token that can start the next branch, so a
                    // number literal in statement position ends it. Statements are parsed without
                    // ParseBody's per-statement recovery, so an exception here also abandons the
                    // whole case statement.
                    while (!Match(state, TokenType.NumberLiteral, TokenType.ElseKeyword, TokenType.EndCaseKeyword, TokenType.EoF))
                    {
                        var token = Consume(state);
                        var child = ParseStatement(token, state, body);
                        child.FillBody(body);
                    }

                    // The span ends at the token that stopped the body, which stays unconsumed.
                    var endElement = Peek(state);

                    return new CaseStatement(
                        caseNumberToken.Offset,
                        GetLengthFromTokenToToken(caseNumberToken, endElement),
                        caseNumberToken.Line,
                        caseNumberToken.Column,
                        caseNumberToken,
                        expressions,
                        body);
                }

                ElseStatement? ParseElse()
                {
                    if (Peek(state).Type != TokenType.ElseKeyword)
                    {
                        return null;
                    }

                    var elseToken = Consume(state);

                    // ParseBody stops at the end-case keyword, which is left for the caller to
                    // consume.
                    var defaultBody = ParseBody(state);
                    var elseEndElement = Peek(state);

                    return new ElseStatement(
                        elseToken.Offset,
                        GetLengthFromTokenToToken(elseToken, elseEndElement),
                        elseToken.Line,
                        elseToken.Column,
                        elseToken,
                        defaultBody);
                }
            }
            catch (ParsingException e)
            {
                state.AddError(e.Offset, e.Line, e.Column, e.Length, e.Message);
                // SkipUntil always moves at least one token and ends with the found token
                // consumed.
                SkipUntil(state, TokenType.EndCaseKeyword, TokenType.EndFunctionKeyword, TokenType.EoF);
                return new EmptyStatement(initial);
            }
        }

        /// <summary>
        /// Loop variable assignment, to keyword, end expression, optional by step, do keyword, body
        /// and end-for keyword. Missing keywords are recorded without throwing, so the statement is
        /// always built, and the step is null when by is absent.
        /// </summary>
        private ForStatement ParseForStatement(Token initial, ParserState state)
        {
            var initilizerAssignment = ParseInitilizerAssignment();
            ConsumeIfPeekIs(TokenType.ToKeyword, state, Resources.ProgramError_KeywordIsExpected + " to");
            var to = ParseExpression(state);
            IExpression? by = null;
            if (Match(state, TokenType.ByKeyword))
            {
                Skip(state);
                by = ParseExpression(state);
            }

            ConsumeIfPeekIs(TokenType.DoKeyword, state, Resources.ProgramError_KeywordIsExpected + " do");
            var body = ParseBody(state);
            var end = ConsumeIfPeekIs(TokenType.EndForKeyword, state);

            return new ForStatement(
                initial.Offset,
                GetLengthFromTokenToToken(initial, end),
                initial.Line,
                initial.Column,
                initial,
                body,
                initilizerAssignment,
                to,
                by);

            // A plain assignment to the loop variable. A missing ':=' is recorded, and the start
            // expression is then parsed from the token found in its place.
            AssignmentStatement ParseInitilizerAssignment()
            {
                var identifier = ConsumeIfPeekIs(TokenType.Identifier, state);
                ConsumeIfPeekIs(TokenType.AssignmentOperator, state);
                var expr = ParseExpression(state);

                return new AssignmentStatement(
                    identifier,
                    identifier,
                    new VariableAssignmentTarget(identifier.Value),
                    expr);
            }
        }

        private RepeatStatement ParseRepeatStatement(Token initial, ParserState state)
        {
            // ParseBody stops at the until keyword or at the end-repeat keyword, since both are in
            // _endBlockList.
            var body = ParseBody(state);

            // Reaching end-repeat directly means until is missing. The keyword is consumed, the
            // error recorded, and the loop gets a constant false condition at position zero and a
            // span covering the repeat keyword only.
            if (Match(state, TokenType.EndRepeatKeyword))
            {
                Skip(state);
                state.AddError(initial, Resources.ProgramError_KeywordIsExpected + " until");

                return new RepeatStatement(
                    initial.Offset,
                    initial.Length,
                    initial.Line,
                    initial.Column,
                    initial,
                    new BooleanExpression(0, 0, 0, 0, false),
                    body);
            }

            // Otherwise the token that ended the body is skipped and the condition is read after
            // it.
            Skip(state);
            var cond = ParseExpression(state);
            var end = ConsumeIfPeekIs(TokenType.EndRepeatKeyword, state, Resources.ProgramError_KeywordIsExpected + " end_repeat");

            return new RepeatStatement(
                initial.Offset,
                GetLengthFromTokenToToken(initial, end),
                initial.Line,
                initial.Column,
                initial,
                cond,
                body);
        }

        private WhileStatement ParseWhileStatement(Token initial, ParserState state)
        {
            var cond = ParseExpression(state);

            // Repairs the cursor when a broken condition's recovery has swallowed the do keyword.
            CheckStatementCondition(cond, TokenType.DoKeyword, state);

            ConsumeIfPeekIs(TokenType.DoKeyword, state, Resources.ProgramError_KeywordIsExpected + " do");
            var body = ParseBody(state);
            var end = ConsumeIfPeekIs(TokenType.EndWhileKeyword, state);

            return new WhileStatement(
                initial.Offset,
                GetLengthFromTokenToToken(initial, end),
                initial.Line,
                initial.Column,
                initial,
                cond, body);
        }

        /// <summary>
        /// When the condition failed, recovery may have skipped the expected keyword itself. For 'a
        /// +' followed by then and a return statement, Primary fails at then, recovery skips it and
        /// stops before the return keyword, leaving then as Current. Stepping back makes it the
        /// next token again, so ConsumeIfPeekIs finds it and no second error is reported.
        /// </summary>
        private static void CheckStatementCondition(IExpression condition, TokenType expectedToken, ParserState state)
        {
            if (condition is InvalidExpression && Current(state).Type == expectedToken)
            {
                state.Position--;
            }
        }

        /// <summary>
        /// Condition, then keyword, body, any number of else-if branches, an optional else and the
        /// end-if keyword. ParseBody stops at each of these keywords, so the branches are read in
        /// turn.
        /// </summary>
        private IfStatement ParseIfStatement(Token initial, ParserState state)
        {
            var cond = ParseExpression(state);

            CheckStatementCondition(cond, TokenType.ThenKeyword, state);

            ConsumeIfPeekIs(TokenType.ThenKeyword, state, Resources.ProgramError_KeywordIsExpected + " then");

            var children = ParseBody(state);
            var elses = new List<ElseIfStatement>();

            while (Match(state, TokenType.ElseIfKeyword))
            {
                elses.Add(ParseElseIf());
            }

            var elseStmt = Match(state, TokenType.ElseKeyword) ? ParseElse() : null;

            var end = ConsumeIfPeekIs(TokenType.EndIfKeyword, state);

            return new IfStatement(
                initial.Offset,
                GetLengthFromTokenToToken(initial, end),
                initial.Line,
                initial.Column,
                initial,
                cond,
                children,
                elses,
                elseStmt);

            ElseIfStatement ParseElseIf()
            {
                // The else-if branch gets the same condition repair as the main condition, and its
                // span ends at the token that stopped its body.
                var eif = Consume(state);
                var elseCond = ParseExpression(state);

                CheckStatementCondition(elseCond, TokenType.ThenKeyword, state);

                ConsumeIfPeekIs(TokenType.ThenKeyword, state, Resources.ProgramError_KeywordIsExpected + " then");

                var eifChildren = ParseBody(state);

                var endElement = Peek(state);

                return new ElseIfStatement(
                    eif.Offset,
                    GetLengthFromTokenToToken(eif, endElement),
                    eif.Line,
                    eif.Column,
                    eif,
                    elseCond,
                    eifChildren);
            }

            ElseStatement ParseElse()
            {
                var el = Consume(state);
                var elseChildren = ParseBody(state);

                var elseEndElement = Peek(state);

                return new ElseStatement(
                    el.Offset,
                    GetLengthFromTokenToToken(el, elseEndElement),
                    el.Line,
                    el.Column,
                    el,
                    elseChildren);
            }
        }

        /// <summary>
        /// Reads declarations until end_var or EoF and tags the block as local, input or output by
        /// its opening keyword. Documentation lines inside the block are collected and handed to
        /// the next declaration, then cleared after every statement, so each declaration gets only
        /// the documentation directly above it.
        /// </summary>
        private VariableStatement ParseVariablesBlock(Token initial, ParserState state)
        {
            var variableDeclarations = new List<DeclarationStatement>();
            var documentation = new List<DocumentationLineStatement>();
            Token next;

            DeclarationType OpeningToType()
            {
                return initial.Type switch
                {
                    TokenType.VarKeyword => DeclarationType.Local,
                    TokenType.VarInputKeyword => DeclarationType.Input,
                    TokenType.VarOutputKeyword => DeclarationType.Output,
                    _ => throw new ParsingException(initial)
                };
            }

            // Reads consecutive documentation lines; a failing one is recorded and the rest still
            // attach. It updates the captured next, which the outer loop reads.
            IEnumerable<DocumentationLineStatement> ParseVariableDocumentation()
            {
                var result = new List<DocumentationLineStatement>();
                while (next.Type == TokenType.Documentation)
                {
                    Skip(state);
                    try
                    {
                        var doc = ParseDocumentation(next, state);
                        result.Add(doc);
                    }
                    catch (ParsingException e)
                    {
                        state.AddError(e.Offset, e.Line, e.Column, e.Length, e.Message);
                    }

                    next = Peek(state);
                }

                return result;
            }

            while (!Match(state, TokenType.EndVarKeyword, TokenType.EoF))
            {
                try
                {
                    next = Peek(state);

                    if (next.Type == TokenType.Documentation)
                    {
                        documentation.AddRange(ParseVariableDocumentation());
                        continue;
                    }

                    // A lone ';' is consumed as it is. Anything else goes through
                    // TryParseVariableName, which consumes the token and may glue a broken name
                    // into one identifier.
                    var current = Peek(state).Type == TokenType.Semicolon ? Consume(state) : TryParseVariableName(state);

                    // Only identifiers and semicolons can start an entry. Anything else is
                    // reported and the loop goes on, since the bad token is already consumed.
                    if (current.Type != TokenType.Identifier && current.Type != TokenType.Semicolon)
                    {
                        state.AddError(current, Resources.ProgramError_UnknownToken + " " + current.Type.ToUserString(current.Value));
                        continue;
                    }

                    // current is passed in already consumed, as ParseStatement requires; an
                    // identifier reaches ParseDeclaration through ParseDeclarationOrAssignment.
                    var stmt = ParseStatement(current, state, documentation.OfType<IStatement>().ToArray());
                    switch (stmt)
                    {
                        case DeclarationStatement declarationStatement:
                            variableDeclarations.Add(declarationStatement);
                            break;
                        // A stray ';' after at least one declaration is ignored. Before any
                        // declaration it is reported, like any statement that is not a
                        // declaration, for example an assignment.
                        case EmptyStatement when variableDeclarations.Count > 0:
                            break;
                        default:
                            state.AddError(stmt, Resources.ProgramError_CanOnlyDeclareVariablesInBlock);
                            break;
                    }

                    documentation.Clear();
                }
                catch (ParsingException error)
                {
                    Synchronize(error, state);
                }
            }

            // Both endings produce a block keeping every declaration read so far. Only EoF adds an
            // error; end_var is consumed.
            next = Peek(state);
            switch (next.Type)
            {
                case TokenType.EoF:
                    state.AddError(next, Resources.ProgramError_KeywordIsExpected + " end_var");
                    return new VariableStatement(initial.Offset, GetLengthFromTokenToToken(initial, next), initial.Line, initial.Column, initial, variableDeclarations, OpeningToType());
                case TokenType.EndVarKeyword:
                    Consume(state);
                    return new VariableStatement(initial.Offset, GetLengthFromTokenToToken(initial, next), initial.Line, initial.Column, initial, variableDeclarations, OpeningToType());
            }

            throw new ParsingException(next, Resources.ProgramError_KeywordIsExpected + " end_var");
        }

        private IStatement ParseDeclarationOrAssignment(Token identifier, ParserState state, IEnumerable<IStatement> additionalStatements)
        {
            // The identifier is already consumed, and the next token picks the form: 'x := 1'
            // assignment, 'x[i] := 1' array element, 'x.m := 1' or 'x.3 := v' member or bit, 'fb(a
            // := 1)' instance call, and 'x : INT' or 'x, y : INT' declaration.
            var next = Peek(state);

            return next.Type switch
            {
                TokenType.AssignmentOperator => ParseAssignment(identifier, state),
                TokenType.OpenBracket => ParseArrayAssignment(identifier, state),
                TokenType.Dot => ParseFunctionBlockVariableAssignmentOrBitAssignment(identifier, state),
                TokenType.OpenParenthesis => ParseIdentifierInvocation(identifier, state),
                TokenType.Comma or TokenType.Colon => ParseDeclaration(identifier, state, additionalStatements),
                _ => throw new ParsingException(next)
            };
        }

        /// <summary>
        /// Instance call such as 'fb(in1 := 1, out1 =&gt; v)'. After '(' is skipped, ReadArguments
        /// splits the arguments into inputs and outputs; a missing ')' or semicolon is only
        /// recorded.
        /// </summary>
        private IStatement ParseIdentifierInvocation(Token initial, ParserState state)
        {
            Skip(state);

            var (firstArguments, secondArguments) = ReadArguments(initial, state);

            var closing = ConsumeIfPeekIs(TokenType.CloseParenthesis, state);

            TryConsumeSemicolon(state);

            var length = GetLengthFromTokenToToken(initial, closing);
            return new IdentifierInvocationStatement(
                identifierString: initial.Value,
                initial.Offset,
                length,
                initial.Line,
                initial.Column,
                initial,
                firstArguments,
                secondArguments);
        }

        private IStatement ParseFunctionBlockVariableAssignmentOrBitAssignment(Token token, ParserState state)
        {
            // Looks two tokens ahead, past the dot: an identifier means a member target as in
            // 'fb.x', a number literal a bit target as in 'v.3', and anything else is an error.
            var nextToken = Peek(state, 2);

            IStatement result = nextToken.Type switch
            {
                TokenType.Identifier => ParseAssignmentByDotStatement(token, nextToken, state),
                TokenType.NumberLiteral => ParseBitAssignment(token, state),
                _ => CreateInvalidAssignmentByDotStatement(token, nextToken, state)
            };

            return result;
        }

        /// <summary>
        /// Returns an error statement at the owner, records the error at the token after the dot,
        /// then skips to the next synchronization token and past a semicolon there.
        /// </summary>
        private IStatement CreateInvalidAssignmentByDotStatement(Token token, Token nextToken, ParserState state)
        {
            var resultStatement = new InvalidAssignmentByDotStatement(token);

            Synchronize(
                new ParsingException(nextToken),
                state);

            return resultStatement;
        }

        private IStatement ParseAssignmentByDotStatement(Token token, Token nextToken, ParserState state)
        {
            // Peek(state, 3) is the token after the member name: ':=' for 'fb.x := ...' and '['
            // for 'fb.arr[i] := ...'.
            return Peek(state, 3).Type switch
            {
                TokenType.AssignmentOperator => ParseFunctionBlockVariableAssignment(token, state),
                TokenType.OpenBracket => ParseFunctionBlockArrayElementVariableAssignment(token, state),
                _ => CreateInvalidAssignmentByDotStatement(token, nextToken, state)
            };
        }

        private IStatement ParseFunctionBlockVariableAssignment(Token token, ParserState state)
        {
            // Consumes the dot and the member name; ':=', the source and the semicolon follow. The
            // span runs from the owner to the end of the source expression.
            var variableAccess = ParseFunctionBlockVariableAccessExpression(token, state);

            ConsumeIfPeekIs(TokenType.AssignmentOperator, state);

            var expression = ParseExpression(state);
            TryConsumeSemicolon(state);

            var length = GetLengthFromTokenToToken(token, expression);

            // The cast always holds, because ParseFunctionBlockVariableAccessExpression returns
            // only that type. The target keeps the owner's name and a VariableExpression for the
            // member, positioned at the member token.
            var identifierExpr = new VariableExpression(
                variableAccess.Offset,
                variableAccess.Length,
                variableAccess.Line,
                variableAccess.Column,
                ((IdentifierVariableAccessByDotExpression)variableAccess).VariableName);
            
            var identifierTarget = new IdentifierVariableAccessByDotAssignmentTarget(token.Value, identifierExpr);

            return new AssignmentStatement(
                token.Offset,
                length,
                token.Line,
                token.Column,
                initial: token,
                identifierTarget,
                expression);
        }

        private IStatement ParseFunctionBlockArrayElementVariableAssignment(Token token, ParserState state)
        {
            // For 'fb.arr[i, j] := v;': skips the dot, takes the member name, skips '[' and reads
            // the indices through ']'.
            Skip(state);

            var varName = ConsumeIfPeekIs(TokenType.Identifier, state);
            Skip(state);

            var (indexExpressions, _) = _expressionParser.ParseExpressionGroups(
                               TokenType.CloseBracket,
                               Resources.ProgramError_SymbolExpected + " ]",
                               state);

            ConsumeIfPeekIs(TokenType.AssignmentOperator, state);

            var expression = ParseExpression(state);
            TryConsumeSemicolon(state);

            var length = GetLengthFromTokenToToken(token, expression);

            var identifierTarget = new IdentifierArrayVariableAccessByDotAssignmentTarget(
                token.Value,
                varName.Value,
                indexExpressions);

            return new AssignmentStatement(
                token.Offset,
                length,
                token.Line,
                token.Column,
                token,
                identifierTarget,
                expression);
        }

        /// <summary>
        /// Entered with the dot next: skips it and consumes the member, recording an error if that
        /// is not an identifier. The node takes its position from the member token.
        /// </summary>
        private static IExpression ParseFunctionBlockVariableAccessExpression(Token token, ParserState state)
        {
            Skip(state);

            var varName = ConsumeIfPeekIs(TokenType.Identifier, state);

            return new IdentifierVariableAccessByDotExpression(
                varName,
                token.Value,
                varName.Value);
        }

        /// <summary>
        /// For 'v.3 := TRUE;': skips the dot and parses the index as a full expression, which stops
        /// before ':='. A result that is not an IntegerExpression, as with '1 + 1', is reported and
        /// bit 0 is used.
        /// </summary>
        private IStatement ParseBitAssignment(Token initial, ParserState state)
        {
            Skip(state);

            // Parse is called directly, so a ParsingException propagates to the caller's recovery
            // instead of becoming an InvalidExpression.
            var bitExpression = _expressionParser.Parse(state) as IntegerExpression;

            if (bitExpression == null)
            {
                state.AddError(initial, Resources.ProgramError_BitExpressionMustBeInteger);
                bitExpression = new IntegerExpression(0, 0, 0, 0, 0);
            }

            // Skips the token after the bit index, where ':=' is expected.
            Skip(state);

            var expression = _expressionParser.Parse(state);

            var varName = new BitAssignmentTarget(initial.Value, bitExpression);

            TryConsumeSemicolon(state);

            return new AssignmentStatement(initial, initial, varName, expression);
        }

        /// <summary>
        /// For 'a[i, j] := v;'. Unlike the member forms, a missing ':=' throws. Every error inside
        /// is recovered here: it is recorded, tokens are skipped to the next synchronization token
        /// and past a semicolon there, and an EmptyStatement at the identifier is returned.
        /// </summary>
        private IStatement ParseArrayAssignment(Token initial, ParserState state)
        {
            try
            {
                Skip(state);

                var (indexExpressions, _) = _expressionParser.ParseExpressionGroups(
                    TokenType.CloseBracket,
                    Resources.ProgramError_SymbolExpected + " ]",
                    state);


                var peek = Peek(state);
                if (peek.Type != TokenType.AssignmentOperator)
                {
                    throw new ParsingException(peek, Resources.ProgramError_SymbolExpected + " :=");
                }

                Skip(state);

                var expression = _expressionParser.Parse(state);

                var varName = new ArrayAssignmentTarget(initial.Value, indexExpressions);

                TryConsumeSemicolon(state);

                return new AssignmentStatement(initial, initial, varName, expression);
            }
            catch (ParsingException error)
            {
                Synchronize(error, state);
                return new EmptyStatement(initial);
            }
        }

        /// <summary>
        /// For 'a, b, c : INT := 0;': starting from the consumed first name, reads further names up
        /// to ':' and then dispatches on the type token. Any error ends the declaration with
        /// recovery and an EmptyStatement at the current token.
        /// </summary>
        private IStatement ParseDeclaration(Token initial, ParserState state, IEnumerable<IStatement> additionalStatements)
        {
            try
            {
                var identifiers = new List<VariableInDeclarationStatement>
                                      {
                                          new(initial, initial.Value)
                                      };

                while (!Match(state, TokenType.Colon))
                {
                    // Reaching end_var or ';' before ':' means the type is missing. The check runs
                    // both before and after the comma, so 'a, ;' is caught as well.
                    var typeToken = Peek(state);

                    if (typeToken.Type is TokenType.EndVarKeyword or TokenType.Semicolon)
                    {
                        throw new ParsingException(Peek(state), Resources.ProgramError_NoVariableType);
                    }

                    // A missing comma, as in 'a b : INT', is recorded but the name is still read.
                    ConsumeIfPeekIs(TokenType.Comma, state);

                    typeToken = Peek(state);

                    if (typeToken.Type is TokenType.EndVarKeyword or TokenType.Semicolon)
                    {
                        throw new ParsingException(Peek(state), Resources.ProgramError_NoVariableType);
                    }

                    // TryParseVariableName always consumes, so the loop moves on even past a bad
                    // name; only identifier results are kept.
                    var name = TryParseVariableName(state);

                    if (name.Type == TokenType.Identifier)
                    {
                        identifiers.Add(new VariableInDeclarationStatement(name, name.Value));
                    }
                }

                // Skips the colon.
                Skip(state, 1);
                var type = Peek(state);

                // The documentation passed in by ParseVariablesBlock is what was collected just
                // above this declaration, and both declaration kinds keep it.
                return type.Type switch
                {
                    TokenType.Identifier => ParseSimpleTypeDeclaration(initial, identifiers, additionalStatements.OfType<DocumentationLineStatement>(), state),
                    TokenType.ArrayKeyword => ParseArrayDeclaration(initial, identifiers, additionalStatements.OfType<DocumentationLineStatement>(), state),
                    _ => throw new ParsingException(type, Resources.ProgramError_NoVariableType)
                };
            }
            catch (ParsingException error)
            {
                Synchronize(error, state);
                return new EmptyStatement(Current(state));
            }
        }

        /// <summary>
        /// Consumes the type name and merges a dotted type such as 'Lib.Type' into one name, then
        /// reads an optional ':=' initializer. A declaration followed by neither ';' nor ':=' gets
        /// a missing-semicolon error and no initializer.
        /// </summary>
        private DeclarationStatement ParseSimpleTypeDeclaration(Token initial, IEnumerable<VariableInDeclarationStatement> identifiers, IEnumerable<DocumentationLineStatement> documentationStatements, ParserState state)
        {
            var typeName = Consume(state);

            var newTypeStatement = new TypeStatement(typeName.Value, typeName, typeName);

            // In the dotted form, realTypeName is the part after the dot, while the statement's
            // token covers the joined text.
            if (Peek(state).Type == TokenType.Dot)
            {
                Skip(state);

                if (Peek(state).Type == TokenType.Identifier)
                {
                    var realTypeName = Consume(state);
                    var value = GetValueFromTokenToToken(typeName, Peek(state), state);

                    newTypeStatement = new TypeStatement(
                        value,
                        realTypeName,
                        new Token(typeName.Offset, typeName.Line, typeName.Column, value, TokenType.Identifier));
                }
            }

            // The token right after the type, taken before ';' or ':=' is consumed; every
            // declaration span ends there.
            var end = Peek(state);

            if (Match(state, TokenType.Semicolon))
            {
                Skip(state);

                return new DeclarationStatement(
                    initial.Offset,
                    GetLengthFromTokenToToken(initial, end),
                    initial.Line,
                    initial.Column,
                    initial,
                    identifiers,
                    newTypeStatement,
                    documentationStatements.ToList(),
                    null);
            }

            if (Match(state, TokenType.AssignmentOperator))
            {
                Skip(state);

                // ParseExpression runs as the last constructor argument, after ':=' has been
                // skipped. A broken initializer becomes an InvalidExpression rather than failing
                // the declaration.
                var assignment = new DeclarationStatement(
                    initial.Offset,
                    GetLengthFromTokenToToken(initial, end),
                    initial.Line,
                    initial.Column,
                    initial,
                    identifiers,
                    newTypeStatement,
                    documentationStatements.ToList(),
                    ParseExpression(state));

                TryConsumeSemicolon(state);

                return assignment;
            }

            TryConsumeSemicolon(state);

            return new DeclarationStatement(
                initial.Offset,
                GetLengthFromTokenToToken(initial, end),
                initial.Line,
                initial.Column,
                initial,
                identifiers,
                newTypeStatement,
                documentationStatements.ToList(),
                null);
        }

        /// <summary>
        /// For 'a : ARRAY[1..3] OF INT := [1, 2, 3];'. Entered with the array keyword next, it
        /// consumes the keyword, reads the ranges and element type, then an optional bracketed list
        /// of defaults. Every failure path still returns a declaration with what was read.
        /// </summary>
        private ArrayDeclarationStatement ParseArrayDeclaration(
            Token initial,
            IEnumerable<VariableInDeclarationStatement> identifiers,
            IEnumerable<DocumentationLineStatement> documentationStatements,
            ParserState state)
        {
            Consume(state);

            var (typeName, ranges) = ParseArrayTypeDeclaration(state);

            if (Match(state, TokenType.Semicolon))
            {
                var end = Consume(state);

                return new ArrayDeclarationStatement(
                    initial.Offset,
                    GetLengthFromTokenToToken(initial, end),
                    initial.Line,
                    initial.Column,
                    initial,
                    identifiers,
                    typeName,
                    documentationStatements.ToList(),
                    null,
                    ranges);
            }

            if (Match(state, TokenType.AssignmentOperator))
            {
                Skip(state);

                // Defaults must be bracketed; a bare ':= 5' is reported and the declaration is
                // returned without a default.
                if (!Match(state, TokenType.OpenBracket))
                {
                    state.AddError(Peek(state), Resources.ProgramError_SymbolExpected + " [");

                    return new ArrayDeclarationStatement(
                        initial.Offset,
                        GetLengthFromTokenToToken(initial, Current(state)),
                        initial.Line,
                        initial.Column,
                        initial,
                        identifiers,
                        typeName,
                        documentationStatements.ToList(),
                        null,
                        ranges);
                }

                Skip(state);

                // start is the '[' just skipped, and end is the token after the list, normally
                // ']', so the default-value node spans the brackets.
                var start = Current(state);

                var (initiation, _) = _expressionParser.ParseExpressionGroups(
                   TokenType.CloseBracket,
                   Resources.ProgramError_SymbolExpected + " ]",
                   state);
                var end = Current(state);

                var defaultValue = new ArrayDefaultValueExpression(
                    start.Offset,
                    GetLengthFromTokenToToken(start, end), start.Line, start.Column, initiation);

                TryConsumeSemicolon(state);

                return new ArrayDeclarationStatement(
                    initial.Offset,
                    GetLengthFromTokenToToken(initial, Current(state)),
                    initial.Line,
                    initial.Column,
                    initial,
                    identifiers,
                    typeName,
                    documentationStatements.ToList(),
                    defaultValue,
                    ranges);
            }

            // Neither ';' nor ':=' follows the element type.
            state.AddError(Peek(state), Resources.ProgramError_SymbolExpected + " :");

            return new ArrayDeclarationStatement(
                initial.Offset,
                GetLengthFromTokenToToken(initial, Current(state)),
                initial.Line,
                initial.Column,
                initial,
                identifiers,
                typeName,
                documentationStatements.ToList(),
                null,
                ranges);
        }

        /// <summary>
        /// Reads '[', ranges, ']', of and the element type. For '[1..10, 0..3] OF INT' it returns
        /// the ranges (1, 10) and (0, 3) and the type INT, leaving the type token as Current.
        /// </summary>
        private (TypeStatement TypeName, IList<ArrayRange> Ranges) ParseArrayTypeDeclaration(ParserState state)
        {
            if (!Match(state, TokenType.OpenBracket))
            {
                throw new ParsingException(Peek(state), Resources.ProgramError_SymbolExpected + " [");
            }

            Skip(state);

            // Empty brackets are reported, and the loop below then ends at once with no ranges.
            if (Match(Peek(state), TokenType.CloseBracket))
            {
                state.AddError(Current(state), Resources.ParsingError_RangeForArrayShouldBeSetIntInt);
            }

            var ranges = new List<ArrayRange>();

            // Stops at ']', but also at of, ';' or EoF, so a missing ']' does not run on through
            // the rest of the input.
            while (!Match(state, TokenType.CloseBracket, TokenType.OfKeyword, TokenType.Semicolon, TokenType.EoF))
            {
                if (Match(state, TokenType.NumberLiteral))
                {
                    var range = ParseRange(state);

                    if (range != null)
                    {
                        ranges.Add(range.Value);
                    }
                }
                else if (Match(state, TokenType.Comma))
                {
                    Skip(state);
                    // A comma directly before ']' leaves an empty dimension and is reported.
                    if (Peek(state).Type == TokenType.CloseBracket)
                    {
                        state.AddError(Current(state), Resources.ProgramError_ExpectedArraySize);
                    }
                }
                else
                {
                    // Any other token starts an invalid dimension: tokens are skipped up to the
                    // next delimiter, and one error marks the first of them.
                    var start = Peek(state);

                    do
                    {
                        Skip(state);
                    }
                    while (!Match(Peek(state),
                              TokenType.Comma,
                              TokenType.CloseBracket,
                              TokenType.OfKeyword,
                              TokenType.Semicolon,
                              TokenType.EoF));

                    state.AddError(start, Resources.ProgramError_IntLiteralIsExpected);
                }
            }

            // Consumes the token that ended the loop, normally ']'.
            Skip(state);

            ConsumeIfPeekIs(TokenType.OfKeyword, state, Resources.ProgramError_KeywordIsExpected + " of");

            // Consumes the element type token; a type that is not an identifier throws.
            Skip(state);
            var type = Current(state);
            var typeName = new TypeStatement(type.Value, type, type);

            if (type.Type != TokenType.Identifier)
            {
                throw new ParsingException(type, Resources.ProgramError_NoVariableType);
            }

            return (typeName, ranges);
        }

        /// <summary>
        /// Reads 'low..high' starting at a number literal. Both bounds must be number literals that
        /// parse as int, with the range operator between them. On success all three tokens are
        /// consumed; on failure only the low bound is, an error spanning from low to the token in
        /// the high position is recorded, and null is returned.
        /// </summary>
        private static ArrayRange? ParseRange(ParserState state)
        {
            var startRange = Consume(state);

            var secondDotToken = Peek(state);
            var endRange = Peek(state, 2);

            var rangeStarted = int.TryParse(startRange.Value, out var start);
            var hasRangeOperator = secondDotToken.Type == TokenType.RangeOperator;
            var rangeEnded = int.TryParse(endRange.Value, out var end);

            if (startRange.Type != TokenType.NumberLiteral ||
                !rangeStarted ||
                !hasRangeOperator ||
                endRange.Type != TokenType.NumberLiteral ||
                !rangeEnded)
            {
                state.AddError(
                    startRange.Offset,
                    startRange.Line,
                    startRange.Column,
                    GetLengthFromTokenToToken(startRange, endRange),
                    Resources.ParsingError_RangeForArrayShouldBeSetIntInt);
                return null;
            }

            Skip(state, 2);
            return new ArrayRange(start, end);
        }

        private AssignmentStatement ParseAssignment(Token initial, ParserState state)
        {
            // Skips ':=', parses the source and expects a semicolon. The span ends at the
            // expression, not at the semicolon.
            Skip(state);
            var expression = ParseExpression(state);
            TryConsumeSemicolon(state);

            var length = GetLengthFromTokenToToken(initial, expression);

            return new AssignmentStatement(
                initial.Offset,
                length,
                initial.Line,
                initial.Column,
                initial: initial,
                target: new VariableAssignmentTarget(initial.Value),
                source: expression);
        }

        /// <summary>
        /// Reads statements until the next token is in _endBlockList and leaves that token for the
        /// caller to check. Each statement recovers on its own, so a bad one is reported and
        /// skipped while the body goes on.
        /// </summary>
        private IEnumerable<IStatement> ParseBody(ParserState state)
        {
            var children = new List<IStatement>();

            while (!Match(state, _endBlockList))
            {
                try
                {
                    // Stops with an error when no token remains to consume, before Consume would
                    // index past the list.
                    if (state.Position + 1 >= state.Tokens.Count)
                    {
                        throw new ParsingException(Current(state), Resources.ParsingError_ReachedEOFBeforeExpectedToken);
                    }

                    var token = Consume(state);

                    // children is passed so that statements which take preceding documentation
                    // lines find them within this body.
                    var child = ParseStatement(token, state, children);

                    child.FillBody(children);
                }
                catch (ParsingException e)
                {
                    Synchronize(e, state);
                }
            }

            return children;
        }

        /// <summary>
        /// Records the exception, then skips until the next token is in _syncList or is EoF,
        /// leaving that token unconsumed so the next parse starts from it. A semicolon found there
        /// is also consumed unless shouldSkipSemicolon is false; expression-level callers pass
        /// false so the statement still finds its ';'. With an error at ')' in ') ; y := 1;', the
        /// default call skips ')' and ';', and parsing resumes at y.
        /// </summary>
        private void Synchronize(ParsingException e, ParserState parserState, bool shouldSkipSemicolon = true)
        {
            parserState.AddError(e.Offset, e.Line, e.Column, e.Length, e.Message);

            var current = Peek(parserState);

            while (!IsAtEnd(current))
            {
                if (Match(current, _syncList))
                {
                    break;
                }

                Skip(parserState);
                current = Peek(parserState);
            }

            if (shouldSkipSemicolon && current.Type == TokenType.Semicolon)
            {
                Skip(parserState);
            }
        }

        /// <summary>
        /// Turns expression failures into an InvalidExpression, so statements can be built anyway.
        /// The node spans from the expression's first token to the token where recovery stopped.
        /// When recovery reached the end, the shared EoF token's offset of 0 can make the length
        /// negative, hence the clamp to zero.
        /// </summary>
        private IExpression ParseExpression(ParserState state)
        {
            var expressionBeginning = Peek(state);
            try
            {
                return _expressionParser.Parse(state);
            }
            catch (ParsingException e)
            {
                Synchronize(e, state, false);
                var length = GetLengthFromTokenToToken(expressionBeginning, Peek(state));

                return new InvalidExpression(expressionBeginning.Offset, length >= 0 ? length : 0, expressionBeginning.Line, expressionBeginning.Column);
            }
        }

        /// <summary>
        /// Tests the next token, not the current one.
        /// </summary>
        private static bool Match(ParserState state, TokenType type)
        {
            return Peek(state).Type == type;
        }

        private static bool Match(Token token, params TokenType[] types)
        {
            return types.Any(t => t == token.Type);
        }

        private static bool Match(ParserState state, params TokenType[] types)
        {
            var next = Peek(state).Type;
            return types.Any(t => t == next);
        }

        /// <summary>
        /// The last consumed token; past the end of the list it is the shared EoF token.
        /// </summary>
        private static Token Current(ParserState state)
        {
            return state.Position >= state.Tokens.Count ? _eof : state.Tokens[state.Position];
        }

        /// <summary>
        /// depth 1 is the next token and depth 0 is Current. Indices past the end give the shared
        /// EoF token, so lookahead never fails at the end.
        /// </summary>
        private static Token Peek(ParserState state, int depth = 1)
        {
            return state.Position + depth >= state.Tokens.Count ? _eof : state.Tokens[state.Position + depth];
        }

        /// <summary>
        /// Moves forward one token and returns it. It indexes the list directly, so the caller must
        /// know a token remains; Peek's EoF handling does not apply here.
        /// </summary>
        private static Token Consume(ParserState state)
        {
            return state.Tokens[++state.Position];
        }

        /// <summary>
        /// On a mismatch the error is recorded and the unexpected token is returned without being
        /// consumed, so the caller can carry on and still use it for spans. The default message
        /// names the token found and the type expected.
        /// </summary>
        private static Token ConsumeIfPeekIs(TokenType expected, ParserState state, string? error = null)
        {
            var token = Peek(state);

            if (token.Type != expected)
            {
                var message = error ?? $"{Resources.ProgramError_UnknownToken} {token.Value}. {Resources.ProgramError_SymbolExpected} {expected.ToUserString()}";
                state.AddError(token, message);
                return token;
            }

            return Consume(state);
        }

        /// <summary>
        /// A missing ';' is reported one character after the current token: a token at offset 20,
        /// column 4, length 3 gives an error at offset 23, column 7.
        /// </summary>
        private Token TryConsumeSemicolon(ParserState state)
        {
            var next = Peek(state);

            if (next.Type != TokenType.Semicolon)
            {
                var prev = Current(state);
                state.AddError(prev.Offset + prev.Length, prev.Line, prev.Column + prev.Length, 1, Resources.ProgramError_SemicolonIsExpected);
                return next;
            }

            return Consume(state);
        }

        /// <summary>
        /// The token before Current, so Position must be at least 1.
        /// </summary>
        private static Token Previous(ParserState state)
        {
            return state.Tokens[state.Position - 1];
        }

        /// <summary>
        /// Always moves at least one token, then goes on until the current token has one of the
        /// types or is EoF. The found token ends up consumed and is returned.
        /// </summary>
        private static Token SkipUntil(ParserState state, params TokenType[] types)
        {
            Skip(state);
            var next = Current(state);

            while (!types.Any(t => t == next.Type) && next.Type != TokenType.EoF)
            {
                Skip(state);
                next = Current(state);
            }

            return Current(state);
        }

        /// <summary>
        /// Walks only the line of Current and returns the first upcoming token of a wanted type,
        /// unconsumed; tokens before it are consumed. Reaching another line or EoF returns null,
        /// with that line's remaining tokens consumed.
        /// </summary>
        private static Token? SkipUntilInOneLine(ParserState state, params TokenType[] types)
        {
            var initialLine = Current(state).Line;
            var next = Peek(state); //we shouldn't skip last 'initial' token;

            while (next.Line == initialLine && next.Type != TokenType.EoF)
            {
                if (types.Any(item => item == next.Type))
                {
                    return next;
                }

                Skip(state);
                next = Peek(state);
            }

            return null;
        }

        /// <summary>
        /// Finds the first token from Current onward that has a wanted type or is EoF, and moves so
        /// that it becomes the next token. A match two tokens ahead gives depth 2, and one skip
        /// makes it Peek's result; a match at Current gives depth 0 and steps back one.
        /// </summary>
        private static Token SkipBefore(ParserState state, params TokenType[] types)
        {
            var depth = 0;
            var next = Peek(state, depth);

            while (!types.Any(t => t == next.Type) && next.Type != TokenType.EoF)
            {
                depth++;
                next = Peek(state, depth);
            }

            Skip(state, depth - 1);

            return Current(state);
        }

        /// <summary>
        /// Moves the cursor with no bounds check; Peek and Current absorb positions past the end.
        /// </summary>
        private static void Skip(ParserState state, int count = 1)
        {
            state.Position += count;
        }

        /// <summary>
        /// From the start of first to the end of second: first at offset 10 and second at offset 20
        /// with length 3 give 13.
        /// </summary>
        private static int GetLengthFromTokenToToken(ICodeElement first, ICodeElement second)
        {
            return second.Offset + second.Length - first.Offset;
        }
        /// <summary>
        /// Joins token values from first up to, but not including, second, with nothing between
        /// them, so 'Lib', '.' and 'Type' become 'Lib.Type'. Both tokens are found with IndexOf; a
        /// second token not in the list, such as the shared EoF token, gives index -1, a negative
        /// count and an empty string.
        /// </summary>
        private static string GetValueFromTokenToToken(Token first, Token second, ParserState state)
        {
            var firstIndex = state.Tokens.IndexOf(first);
            var secondIndex = state.Tokens.IndexOf(second);
            var length = secondIndex - firstIndex;
            var result = state.Tokens.Skip(firstIndex).Take(length).Select(item => item.Value).ToList();
            return !result.Any() ? string.Empty : result.Aggregate((x, y) => x + y);
        }

        private static bool IsAtEnd(Token t)
        {
            return t.Type == TokenType.EoF;
        }

        /// <summary>
        /// Consumes one token as a variable name. A clean name is an identifier followed by ',' or
        /// ':'. Otherwise, when more tokens follow on the same line, everything up to the next ',',
        /// ':', ';' or end_var is glued into one identifier, each non-identifier among them is
        /// reported, and the cursor steps back so the stop token is next again. 'a 1 : INT' yields
        /// 'a1', with an expected-symbol error after 'a' and an unknown-token error at '1'.
        /// </summary>
        private static Token TryParseVariableName(ParserState state)
        {
            var current = Consume(state);
            var next = Peek(state);

            if (current.Type == TokenType.Identifier && next.Type is not (TokenType.Comma or TokenType.Colon))
            {
                state.AddExpectedSymbolErrorAfter(current, new[] { TokenType.Comma, TokenType.Colon });
            }

            // The or-pattern applies to next.Type alone: an identifier followed by ',' or ':'.
            var isSimpleCase = current.Type == TokenType.Identifier && next.Type is TokenType.Comma or TokenType.Colon;

            if (!isSimpleCase && next.Line == current.Line)
            {
                var stopToken = SkipUntil(state, TokenType.Comma, TokenType.Colon, TokenType.Semicolon, TokenType.EndVarKeyword);

                foreach (var token in state.Tokens.Skip(state.Tokens.IndexOf(current))
                             .Take(state.Tokens.IndexOf(stopToken) - state.Tokens.IndexOf(current))
                             .Where(token => token.Type != TokenType.Identifier))
                {
                    state.AddError(token, Resources.ProgramError_UnknownToken + " " + token.Type.ToUserString(token.Value));
                }

                var value = GetValueFromTokenToToken(current, stopToken, state);

                // No gathered text happens when IndexOf cannot find the stop token, as with the
                // shared EoF token; one more token is then consumed before the step back.
                if (string.IsNullOrEmpty(value))
                {
                    Consume(state);
                }

                current = new Token(current.Offset, current.Line, current.Column, value, TokenType.Identifier);
                state.Position--;
            }

            return current;
        }

        /// <summary>
        /// Reads an instance call's arguments up to ')' and sorts them by operator. ':=' arguments
        /// write the instance's members and go to firstArguments; out-assignment arguments read
        /// members into variables and go to secondArguments. The indexed forms are recognised only
        /// with a single-token index, because the operator is looked for at a fixed distance of
        /// three or four tokens.
        /// </summary>
        private (List<AssignmentStatement> firstArguments, List<AssignmentStatement> secondArguments) ReadArguments(Token fbInstanceIdentifier, ParserState state)
        {
            var firstArguments = new List<AssignmentStatement>();
            var secondArguments = new List<AssignmentStatement>();

            while (!Match(state, TokenType.CloseParenthesis))
            {
                // A non-identifier argument name is recorded, and the token is used as the name
                // without being consumed.
                var varIdentifier = ConsumeIfPeekIs(TokenType.Identifier, state);
                var assingmentType = Peek(state);

                switch (assingmentType.Type)
                {
                    // 'in1 := x' becomes an assignment to member in1 of the instance.
                    case TokenType.AssignmentOperator:
                        Skip(state);

                        var expression = ParseExpression(state);
                        var length = GetLengthFromTokenToToken(varIdentifier, expression);

                        firstArguments.Add(new AssignmentStatement(
                            varIdentifier.Offset,
                            length,
                            varIdentifier.Line,
                            varIdentifier.Column,
                            initial: varIdentifier,
                            target: new IdentifierVariableAccessByDotAssignmentTarget(
                                fbInstanceIdentifier.Value,
                                new VariableExpression(varIdentifier, varIdentifier.Value)),
                            source: expression));

                        if (Match(state, TokenType.Comma))
                        {
                            Skip(state);
                        }
                        break;
                    // 'arr[i] := x' matches only when '[', the index and ']' take exactly three
                    // tokens, which puts the operator at Peek(state, 4).
                    case TokenType.OpenBracket when Peek(state, 4).Type == TokenType.AssignmentOperator:
                        {
                            Skip(state);

                            var (indexExpressions, _) = _expressionParser.ParseExpressionGroups(
                                                TokenType.CloseBracket,
                                                Resources.ProgramError_SymbolExpected + " ]",
                                                state);

                            ConsumeIfPeekIs(TokenType.AssignmentOperator, state);

                            var expr = ParseExpression(state);
                            var exprLength = GetLengthFromTokenToToken(varIdentifier, expr);

                            var identifierTarget = new IdentifierArrayVariableAccessByDotAssignmentTarget(
                                fbInstanceIdentifier.Value,
                                variableName: varIdentifier.Value,
                                indexExpressions);

                            var assignment = new AssignmentStatement(
                                varIdentifier.Offset,
                                exprLength,
                                varIdentifier.Line,
                                varIdentifier.Column,
                                initial: varIdentifier,
                                identifierTarget,
                                expr);

                            firstArguments.Add(assignment);

                            if (Match(state, TokenType.Comma))
                            {
                                Skip(state);
                            }
                            continue;
                        }
                    // 'arr[i] => v' reads the indexed member into v. After the indices, the
                    // operator token is skipped and v is consumed.
                    case TokenType.OpenBracket when Peek(state, 4).Type == TokenType.OutAssignmentOperator:
                        {
                            Skip(state);

                            var (indexExpressions, closing) = _expressionParser.ParseExpressionGroups(
                                TokenType.CloseBracket,
                                Resources.ProgramError_SymbolExpected + " ]",
                                state);
                            var variableExpr = new VariableExpression(varIdentifier, varIdentifier.Value);

                            Skip(state);

                            var identifier = ConsumeIfPeekIs(TokenType.Identifier, state);

                            // The source spans from the instance name to the index list's closing
                            // token.
                            var identifierExpr = new IdentifierArrayVariableAccessByDotExpression(
                                varIdentifier.Offset,
                                GetLengthFromTokenToToken(fbInstanceIdentifier, closing),
                                varIdentifier.Line,
                                varIdentifier.Column,
                                fbInstanceIdentifier.Value,
                                variableExpr,
                                indexExpressions);

                            var exprLength = GetLengthFromTokenToToken(varIdentifier, identifier);

                            secondArguments.Add(
                                new AssignmentStatement(
                                    varIdentifier.Offset,
                                    exprLength,
                                    varIdentifier.Line,
                                    varIdentifier.Column,
                                    initial: varIdentifier,
                                    target: new VariableAssignmentTarget(identifier.Value),
                                    source: identifierExpr));

                            if (Match(state, TokenType.Comma))
                            {
                                Skip(state);
                            }
                            continue;
                        }
                    // 'm => a[i]' reads member m into element i of the array a; here Peek(state,
                    // 3) is the '[' after the operator and the array name.
                    case TokenType.OutAssignmentOperator when Peek(state, 3).Type == TokenType.OpenBracket:
                        {
                            var identifierBeforeBracket = new IdentifierVariableAccessByDotExpression(
                                varIdentifier,
                                fbInstanceIdentifier.Value,
                                varIdentifier.Value);
                            Skip(state);

                            var identifierInsideBracket = ConsumeIfPeekIs(TokenType.Identifier, state);
                            Skip(state);

                            var (indexExpressions, _) = _expressionParser.ParseExpressionGroups(
                                TokenType.CloseBracket,
                                Resources.ProgramError_SymbolExpected + " ]",
                                state);

                            var target = new ArrayAssignmentTarget(identifierInsideBracket.Value, indexExpressions);

                            secondArguments.Add(
                                new AssignmentStatement(
                                    varIdentifier,
                                    varIdentifier,
                                    target,
                                    identifierBeforeBracket));

                            if (Match(state, TokenType.Comma))
                            {
                                Skip(state);
                            }
                            continue;
                        }
                    // 'm => v' reads member m of the instance into the variable v.
                    case TokenType.OutAssignmentOperator:
                        {
                            var identifierExpr = new IdentifierVariableAccessByDotExpression(
                                varIdentifier,
                                fbInstanceIdentifier.Value,
                                varIdentifier.Value);
                            Skip(state);

                            var identifier = ConsumeIfPeekIs(TokenType.Identifier, state);

                            var exprLength = GetLengthFromTokenToToken(varIdentifier, identifier);

                            secondArguments.Add(
                                new AssignmentStatement(
                                    varIdentifier.Offset,
                                    exprLength,
                                    varIdentifier.Line,
                                    varIdentifier.Column,
                                    varIdentifier,
                                    target: new VariableAssignmentTarget(identifier.Value),
                                    source: identifierExpr));

                            if (Match(state, TokenType.Comma))
                            {
                                Skip(state);
                            }
                            break;
                        }
                    // Any other operator ends the argument list early. The error is recorded,
                    // tokens are skipped to the next synchronization token without consuming a
                    // semicolon, and the arguments read so far are returned.
                    default:
                        Synchronize(new ParsingException(assingmentType, $"{Resources.ProgramError_SymbolExpected} ':=' {Resources.Or} '=>' {Resources.Or} '['"), state, shouldSkipSemicolon: false);
                        return (firstArguments, secondArguments);
                }
            }

            // A comma as the last consumed token means the list ended with a trailing comma.
            if (Current(state).Type == TokenType.Comma)
            {
                Synchronize(new ParsingException(Current(state), Resources.ParsingError_ArgumentIsExpected), state, shouldSkipSemicolon: false);
            }

            return (firstArguments, secondArguments);
        }
    }
}
