using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// An input or output of a block that takes an array; its elements are variables too.
    /// </summary>
    public interface IArrayInputOutputVariableInfo : IVariableDescriptor
    {
        IEnumerable<IVariableDescriptor> GetElements();
    }
}
