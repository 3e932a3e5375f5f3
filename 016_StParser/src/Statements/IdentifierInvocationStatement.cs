using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// A function block call as a statement: "instance(in := value, out => target);".
    /// </summary>
    public class IdentifierInvocationStatement : BaseStatement
    {
        internal IdentifierInvocationStatement(string identifierString, int offset, int length, int line, int column,
            Token initial, IEnumerable<AssignmentStatement> inputArguments, IEnumerable<AssignmentStatement> outputArguments)
            : base(offset, length, line, column, initial)
        {
            Identifier = identifierString;
            InputArguments = inputArguments.ToArray();
            OutputArguments = outputArguments.ToArray();
        }

        /// <summary>
        /// The name of the called instance.
        /// </summary>
        public string Identifier { get; }

        /// <summary>
        /// The ":=" bindings, each targeting a member of the instance.
        /// </summary>
        public IReadOnlyCollection<AssignmentStatement> InputArguments { get; }

        /// <summary>
        /// The "=&gt;" bindings, each reading a member of the instance into a variable.
        /// </summary>
        public IReadOnlyCollection<AssignmentStatement> OutputArguments { get; }

        public override IEnumerable<ISyntaxNode> Children => InputArguments.Concat(OutputArguments);
    }
}
