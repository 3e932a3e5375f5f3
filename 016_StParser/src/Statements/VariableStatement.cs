using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
    /// <summary>
    /// A VAR, VAR_INPUT or VAR_OUTPUT block up to END_VAR.
    /// </summary>
    public class VariableStatement : BaseStatement
    {
        internal VariableStatement(int offset, int length, int line, int column, Token initial,
            IEnumerable<DeclarationStatement> declarations, DeclarationType type)
            : base(offset, length, line, column, initial)
        {
            Declarations = declarations.ToArray();
            Type = type;
        }

        /// <summary>
        /// Stands in for a block that the source leaves out. It has no position and no declarations.
        /// </summary>
        public static VariableStatement Empty { get; } = new(0, 0, 0, 0, null, Enumerable.Empty<DeclarationStatement>(), DeclarationType.Local);

        public IReadOnlyCollection<DeclarationStatement> Declarations { get; }
        public DeclarationType Type { get; }

        public override IEnumerable<ISyntaxNode> Children => Declarations;
    }
}
