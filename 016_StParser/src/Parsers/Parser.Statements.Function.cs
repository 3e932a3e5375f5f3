/*
 * Parses a function after its keyword: a name, optionally dotted, then a colon, a return type, a
 * semicolon, a body and the closing keyword. Variable blocks found in the body are taken out of it
 * and checked. Exactly one input block is required, the first local block is used, and output
 * blocks are reported. Documentation lines that the caller has collected so far move into the
 * function. A missing colon or return type abandons the header, skips to the closing keyword and
 * returns a function with empty parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StParser.Parsers;
using StParser.Properties;
using StParser.Statements;

namespace StParser.Parsers
{
    public partial class Parser
    {
        private FunctionStatement ParseFunction(Token initial, ParserState state, IList<IStatement> previousStatements)
        {
            // A missing name is recorded, and the token found instead is used as the name without
            // being consumed.
            var name = ConsumeIfPeekIs(TokenType.Identifier, state);

            // A dotted name such as 'Lib.Func' is merged into one identifier. Once the dot and the
            // second identifier are consumed, the values from the first name up to the next token
            // are joined into 'Lib.Func'.
            if (Peek(state, 1).Type == TokenType.Dot)
            {
                var dotToken = Consume(state);

                if (Peek(state, 1).Type == TokenType.Identifier)
                {
                    Consume(state);
                    var value = GetValueFromTokenToToken(name, Peek(state,1), state);
                    name = new Token(name.Offset, name.Line, name.Column, value, TokenType.Identifier);
                }
                else
                {
                    state.AddError(dotToken, Resources.ProgramError_UnknownToken + dotToken.Value);
                }
            }

            // Consumed whatever it is, so on the error path the reported position is the token
            // that stood where the colon belongs.
            var typeColon = Consume(state);

            if (typeColon.Type != TokenType.Colon)
            {
                return CreateFunctionWithError();
            }

            var type = Consume(state);
            // An identifier is a plain return type and the array keyword starts an array type;
            // anything else gives null and the error path.
            TypeStatement? returnType = type.Type switch
            {
                TokenType.Identifier => new TypeStatement(type.Offset, type.Length, type.Line, type.Column, type, type.Value),
                TokenType.ArrayKeyword => ParseArrayType(type, state),
                _ => null
            };

            if (returnType is null)
            {
                return CreateFunctionWithError();
            }

            // A missing semicolon is recorded but does not stop the function.
            TryConsumeSemicolon(state);

            var children = ParseBody(state);
            var end = ConsumeIfPeekIs(TokenType.EndFunctionKeyword, state);

            var (input, local) = GetVariables();

            // previousStatements is the caller's own list, so removing the documentation lines
            // here keeps them from also standing as separate statements.
            var docStatements = previousStatements.OfType<DocumentationLineStatement>().ToList();

            docStatements.ForEach(d => previousStatements.Remove(d));

            return new FunctionStatement(
                initial.Offset,
                GetLengthFromTokenToToken(initial, end),
                initial.Line,
                initial.Column,
                name,
                returnType,
                input,
                local,
                children
                    .Where(c => c is not VariableStatement),
                docStatements);


            (VariableStatement input, VariableStatement local) GetVariables()
            {
                // The first input block is used and each further one is reported, so later input
                // blocks are dropped from the result.
                var variableDeclarations = children.OfType<VariableStatement>().ToList();

                var input = variableDeclarations.FirstOrDefault(d => d.Type == DeclarationType.Input);
                if (input is null)
                {
                    state.AddError(initial, Resources.ProgramError_InputVariablesNotSet);
                    input = VariableStatement.Empty;
                }

                variableDeclarations.Where(d => d.Type == DeclarationType.Input).Skip(1)
                    .Select(d => (d, error: Resources.ProgramError_InputVariablesSetMultipleTime))
                    .ToList()
                    .ForEach(md => state.AddError(md.d, md.error));

                // A missing local block is not an error; VariableStatement.Empty is used instead.
                var local = variableDeclarations.FirstOrDefault(d => d.Type == DeclarationType.Local) ?? VariableStatement.Empty;

                variableDeclarations.Where(d => d.Type == DeclarationType.Local).Skip(1)
                    .Select(d => (d, error: Resources.ProgramError_LocalVariablesSetMultipleTime))
                    .ToList()
                    .ForEach(md => state.AddError(md.d, md.error));

                // A function may not declare outputs, so every output block is reported.
                variableDeclarations.Where(vd => vd.Type == DeclarationType.Output)
                    .ToList()
                    .ForEach(vd => state.AddError(vd, Resources.ProgramError_FunctionCanNotContainOutVariable));

                return (input, local);
            }

            // SkipUntil consumes the closing keyword when it finds one, so the caller resumes
            // after the function. The span ends at the token before the current one.
            FunctionStatement CreateFunctionWithError()
            {
                state.AddError(typeColon, Resources.ProgramError_NoFunctionType);
              
                if (Current(state).Type != TokenType.EoF)
                {
                    SkipUntil(state, TokenType.EndFunctionKeyword);
                }
                
                return new FunctionStatement(
                    initial.Offset,
                    GetLengthFromTokenToToken(initial, Previous(state)),
                    initial.Line,
                    initial.Column,
                    name!,
                    new TypeStatement(initial.Offset, 0, initial.Line, initial.Column, initial, string.Empty),
                    VariableStatement.Empty,
                    VariableStatement.Empty,
                    Enumerable.Empty<IStatement>(),
                    Array.Empty<DocumentationLineStatement>());
            }

        }

        /// <summary>
        /// Entered with the array keyword consumed. ParseArrayTypeDeclaration reads the ranges and
        /// consumes through the element type, so Current is that type and the span runs from the
        /// keyword to its end.
        /// </summary>
        private ArrayTypeStatement ParseArrayType(Token initial, ParserState state)
        {
            var (typeName, ranges) = ParseArrayTypeDeclaration(state);
            return new ArrayTypeStatement(
                initial.Offset,
                GetLengthFromTokenToToken(initial, Current(state)),
                initial.Line,
                initial.Column,
                initial,
                typeName,
                ranges);
        }
    }
}
