using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Lets the user pick a project variable.
    /// </summary>
    public interface ISelectVariableDescriptor
    {
        /// <summary>
        /// Shows the variables of the given types, with the current one selected; an empty list
        /// shows every type. Returns null when the user cancels.
        /// </summary>
        IVariableDescriptor SelectVariableDescriptor(IEnumerable<VariableType> variableTypes, IVariableDescriptor current);
    }
}
