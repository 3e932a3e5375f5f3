using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// An object whose properties hold variables.
    /// </summary>
    public interface IVariableDescriptorContainer
    {
        IEnumerable<IVariableDescriptor> GetVariableDescriptors();

        /// <summary>
        /// Puts the variable into the named property.
        /// </summary>
        void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor);
    }
}
