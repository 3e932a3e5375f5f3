using System;
using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Gives the variables of the project and those of the compiled program that stand for them.
    /// </summary>
    public interface IVariableSource
    {
        IVariableDescriptor GetVariableDescriptor(Guid variableUniqueId);

        BaseVariable GetVariable(Guid variableUniqueId, ProgramCode program);

        /// <summary>
        /// The elements of the array variable with the given id.
        /// </summary>
        IEnumerable<IVariableDescriptor> GetArrayElements(Guid arrayVariableUniqueId);

        /// <summary>
        /// True when something of the project links to the variable.
        /// </summary>
        bool IsUsed(Guid variableUniqueId);
    }
}
