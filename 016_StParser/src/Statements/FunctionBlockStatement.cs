/*
 * Models a parsed function block: its name token, input, local and output variable sections, body
 * statements and documentation lines. An internal constructor builds it and forwards the position,
 * name and body to BodyStatement. The Children property exposes these parts to tree walkers as one
 * lazy sequence.
 */
using System.Collections.Generic;

namespace StParser.Statements
{
    public class FunctionBlockStatement : BodyStatement
    {
        internal FunctionBlockStatement(int offset, int length, int line, int column, Token name,
            VariableStatement inputVariables, VariableStatement variables,
            VariableStatement outputVariables, IEnumerable<IStatement> body, 
            IReadOnlyCollection<DocumentationLineStatement> documentationStatements) 
            :  base(offset, length, line, column, name, body) 
        {
            // The one token supplies both the string Name and NamePosition, so the name's source
            // location stays available after parsing.
            Name = name.Value;
            NamePosition = name;
            InputVariables = inputVariables;
            OutputVariables = outputVariables;
            DocumentationStatements = documentationStatements;
            LocalVariables = variables;
        }

        public string Name { get; }
        public ICodeElement NamePosition { get; }
        public VariableStatement InputVariables { get; }
        public VariableStatement OutputVariables { get; }
        public VariableStatement LocalVariables { get; }
        public IReadOnlyCollection<DocumentationLineStatement> DocumentationStatements { get; }
        /// <summary>
        /// The order is input, local and then output variables, followed by the body and the
        /// documentation lines. As an iterator, it is evaluated again on each enumeration.
        /// </summary>
        public override IEnumerable<ISyntaxNode> Children {
            get
            {
                yield return InputVariables;
                yield return LocalVariables;
                yield return OutputVariables;
                foreach (var point in Body)
                    yield return point;
                foreach (var point in DocumentationStatements)
                    yield return point;
            }
        }
    }
}
