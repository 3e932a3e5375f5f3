/*
 * A visualization host that is also a variable source. It selects one variable of a preferred
 * type, or several variables from the allowed types.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;


namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IExternalVisualizationHost : IVariableSource
    {
        IVariableDescriptor SelectVariable(VariableType preferVariableType, IVariableDescriptor current);
        IEnumerable<IVariableDescriptor> SelectVariables(IEnumerable<VariableType> availableVariableType, IVariableDescriptor current);
    }
}
