/*
 * Returns a string descriptor for a variable.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public interface IGetVariableDescriptorService
    {
        string GetByVariable(BaseVariableInfo variableInfo);
    }
}
