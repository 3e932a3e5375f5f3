using System.Collections.Generic;
using System.Linq;
using StParser.Expressions;
using StParser.Types;

namespace StParser.Statements
{
    /// <summary>
    /// "a, b : ARRAY[lo..hi, ...] OF type [:= [v1, v2, ...]];". TypeStatement names the element
    /// type and DefaultValue, when given, is an ArrayDefaultValueExpression.
    /// </summary>
    public class ArrayDeclarationStatement : DeclarationStatement
    {
        internal ArrayDeclarationStatement(int offset, int length, int line, int column,
            ICodeElement generalErrorPosition,
            IEnumerable<VariableInDeclarationStatement> variables, TypeStatement typeStatement,
            IReadOnlyCollection<DocumentationLineStatement> documentationStatements,
            IExpression defaultValue, IEnumerable<ArrayRange> ranges)
            : base(offset, length, line, column, generalErrorPosition, variables, typeStatement, documentationStatements, defaultValue)
        {
            Ranges = ranges.ToArray();
        }

        public IReadOnlyList<ArrayRange> Ranges { get; }
    }
}
