/*
 * Holds a call: its name as a plain string, dotted if qualified, and its arguments in source
 * order.
 */
using System.Collections.Generic;
using System.Linq;

namespace StParser.Expressions
{
    /// <summary>
    /// "name(arg, ...)", or "library.name(arg, ...)" with the dotted name.
    /// </summary>
    public class FunctionInvocationExpression : BaseExpression
    {
        public FunctionInvocationExpression(int offset, int length, int line, int column,
            IEnumerable<IExpression> arguments, string name)
            : base(offset, length, line, column)
        {
            Arguments = arguments.ToArray();
            Name = name;
        }

        public IReadOnlyCollection<IExpression> Arguments { get; }
        public string Name { get; }

        /// <summary>
        /// Only the arguments are children; the name is no node, so a call without arguments has
        /// none.
        /// </summary>
        public override IEnumerable<IExpression> Children => Arguments;
    }
}
