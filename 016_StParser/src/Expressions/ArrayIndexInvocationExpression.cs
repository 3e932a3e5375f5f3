using System.Collections.Generic;
using System.Linq;

namespace StParser.Expressions
{
    /// <summary>
    /// "name[i, j]": an array element. The indices are the children; the array itself is not.
    /// </summary>
    public class ArrayIndexInvocationExpression : BaseExpression
    {
        public ArrayIndexInvocationExpression(int offset, int length, int line, int column,
            IEnumerable<IExpression> invocationExpressions, VariableExpression variable)
            : base(offset, length, line, column)
        {
            InvocationExpressions = invocationExpressions.ToArray();
            Variable = variable;
        }

        public IReadOnlyCollection<IExpression> InvocationExpressions { get; }
        public VariableExpression Variable { get; }
        public string Name => Variable.Name;

        public override IEnumerable<IExpression> Children => InvocationExpressions;
    }
}
