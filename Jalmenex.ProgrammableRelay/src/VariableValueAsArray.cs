using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// The value of an array variable: the values of its elements in their order.
    /// </summary>
    public sealed class VariableValueAsArray
    {
        public VariableValueAsArray(IEnumerable<object> values)
        {
            Value = values.ToList();
        }

        public IReadOnlyList<object> Value { get; }

        /// <summary>
        /// The elements as the device keeps them, one after another.
        /// </summary>
        public byte[] GetValueAsByteArray(VariableType elementType)
        {
            return Value.SelectMany(item => VariableValueConverter.Instance.ConvertFrom(item, elementType)).ToArray();
        }
    }
}
