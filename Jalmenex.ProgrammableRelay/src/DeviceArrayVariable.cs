/*
 * Holds an array variable with its element variables, whose simulated values make up the array's
 * starting value.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// An array variable of the program and its elements.
    /// </summary>
    public class DeviceArrayVariable : BaseVariable
    {
        public DeviceArrayVariable(VariableArrayTemplate template, IEnumerable<ArrayElementVariable> elements)
            : base(template)
        {
            // Materialized once, so the element list and the value built next hold the same
            // elements in the same order.
            Elements = elements.ToList();
            Value = new VariableValueAsArray(Elements.Select(item => item.ValueSimulator));
        }

        public IReadOnlyList<ArrayElementVariable> Elements { get; }
    }
}
