using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Reference to a variable that can be copied to another variable.
    /// </summary>
    public interface ICopyVariableReferenceTo
    {
        void CopyTo(IVariableDescriptor variableDescriptor);
    }
}
