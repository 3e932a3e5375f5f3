using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// An input or output as the elements of the scheme see it.
    /// </summary>
    public interface IInputOutputDescription
    {
        string Title { get; }

        string Description { get; }

        int VariableIndex { get; }

        /// <summary>
        /// True when the value is a mask of bits; null when the type of the pin decides.
        /// </summary>
        bool? UsedBitMask { get; }

        /// <summary>
        /// What the input or output adds to its description, such as a type that a parameter sets.
        /// </summary>
        IEnumerable<object> Extensions { get; }
    }
}
