/*
 * Parses a function block after its keyword: a name, optionally dotted, a body and the closing
 * keyword. The variable blocks found in the body are then sorted into input, local and output.
 * Input and output blocks are each required once; a missing one is reported and
 * VariableStatement.Empty is used, while a missing local block passes silently. Duplicates are
 * reported and the first one is kept. Documentation lines collected so far by the caller move into
 * the block.
 */
using StParser.Parsers;
using System.Linq;
using StParser.Properties;
using StParser.Statements;

namespace StParser.Parsers
{
    public partial class Parser
    {
        private FunctionBlockStatement ParseFunctionBlock(Token initial, ParserState state, IList<IStatement> previousStatements)
        {
            var name = ConsumeIfPeekIs(TokenType.Identifier, state);

            // Same dotted-name merge as for functions: 'Lib.Block' becomes one identifier token.
            if (Peek(state, 1).Type == TokenType.Dot)
            {
                var dotToken = Consume(state);

                if (Peek(state, 1).Type == TokenType.Identifier)
                {
                    Consume(state);
                    var value = GetValueFromTokenToToken(name, Peek(state, 1), state);
                    name = new Token(name.Offset, name.Line, name.Column, value, TokenType.Identifier);
                }
                else
                {
                    state.AddError(dotToken, Resources.ProgramError_UnknownToken + dotToken.Value);
                }
            }

            // Unlike a function, no type and no semicolon follow the name; the body starts right
            // after it.
            var children = ParseBody(state).ToList();
            var end = ConsumeIfPeekIs(TokenType.EndFunctionBlockKeyword, state);

            var docStatements = previousStatements.OfType<DocumentationLineStatement>().ToList();

            // Removed from the caller's list so that the documentation belongs only to this block.
            docStatements.ForEach(d => previousStatements.Remove(d));

            var variableDeclarations = children.OfType<VariableStatement>().ToList();

            return new FunctionBlockStatement(
                initial.Offset,
                GetLengthFromTokenToToken(initial, end),
                initial.Line,
                initial.Column,
                name,
                GetInput(),
                GetLocal(),
                GetOutput(),
                children
                    .Where(c => c is not VariableStatement),
                docStatements);

            // With no input block it returns early after the error. With more than one, every
            // block after the first is reported and the switch falls through to return the first,
            // so inputs[0] is never read from an empty list.
            VariableStatement GetInput()
            {
                var inputs = variableDeclarations.Where(d => d.Type == DeclarationType.Input).ToList();
                switch (inputs.Count)
                {
                    case 0:
                        state.AddError(initial, Resources.ProgramError_InputVariablesNotSet);
                        return VariableStatement.Empty;
                    case > 1:
                        foreach (var input in inputs.Skip(1))
                        {
                            state.AddError(input, Resources.ProgramError_InputVariablesSetMultipleTime);
                        }

                        break;
                }

                return inputs[0];
            }

            // Same rule as for inputs: one output block is required, and extra ones are reported
            // while the first is kept.
            VariableStatement GetOutput()
            {
                var outputs = variableDeclarations.Where(d => d.Type == DeclarationType.Output).ToList();
                switch (outputs.Count)
                {
                    case 0:
                        state.AddError(initial, Resources.ProgramError_OutputVariablesNotSet);
                        return VariableStatement.Empty;
                    case > 1:
                        foreach (var output in outputs.Skip(1))
                        {
                            state.AddError(output, Resources.ProgramError_OutputVariablesSetMultipleTime);
                        }

                        break;
                }

                return outputs[0];
            }

            // Locals are optional, so zero blocks gives Empty without an error; duplicates are
            // still reported.
            VariableStatement GetLocal()
            {
                var locals = variableDeclarations.Where(d => d.Type == DeclarationType.Local).ToList();
                switch (locals.Count)
                {
                    case 0:
                        return VariableStatement.Empty;
                    case > 1:
                        foreach (var local in locals.Skip(1))
                        {
                            state.AddError(local, Resources.ProgramError_LocalVariablesSetMultipleTime);
                        }

                        break;
                }

                return locals[0];
            }
        }

    }
}
