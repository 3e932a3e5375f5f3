/*
 * Describes a function definition: its name, return type, input and local variable blocks, body
 * and documentation lines. The name token is both the node's first token, passed to the body base,
 * and a position the node exposes on its own. Children walks these parts in one fixed order, so
 * tree walkers see the signature before the body and the documentation last.
 */
using System.Collections.Generic;

namespace StParser.Statements
{
    public class FunctionStatement : BodyStatement
    {
        internal FunctionStatement(int offset, int length, int line, int column, Token name,
            TypeStatement type, VariableStatement inputVariables, VariableStatement localVariables,
            IEnumerable<IStatement> body,
            IReadOnlyCollection<DocumentationLineStatement> documentationStatements)
            : base(offset, length, line, column, name, body)
        {
            // Name keeps only the token text, while NamePosition keeps the token itself, so its
            // offset, line and column stay available.
            Name = name.Value;
            NamePosition = name;
            Type = type;
            InputVariables = inputVariables;
            LocalVariables = localVariables;
            DocumentationStatements = documentationStatements;
        }

        public string Name { get; }
        public ICodeElement NamePosition { get; }

        /// <summary>
        /// The return type; an ArrayTypeStatement when the function returns an array.
        /// </summary>
        public TypeStatement Type { get; }
        public VariableStatement InputVariables { get; }
        public VariableStatement LocalVariables { get; }
        public IReadOnlyCollection<DocumentationLineStatement> DocumentationStatements { get; }

        /// <summary>
        /// In the order return type, inputs, locals, body, documentation, whatever the source order.
        /// </summary>
        public override IEnumerable<ISyntaxNode> Children
        {
            get
            {
                // Type, InputVariables and LocalVariables are yielded with no null check, unlike
                // the optional By of a FOR loop.
                yield return Type;
                yield return InputVariables;
                yield return LocalVariables;
                foreach (var statement in Body)
                    yield return statement;
                foreach (var documentation in DocumentationStatements)
                    yield return documentation;
            }
        }
    }
}
