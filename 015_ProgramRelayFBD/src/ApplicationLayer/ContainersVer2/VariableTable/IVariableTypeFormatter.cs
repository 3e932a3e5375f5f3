/*
 * A Parse and TryParse pair that converts text into a boxed value for a given VariableType.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

public interface IVariableTypeFormatter
{
    object Parse(string value, VariableType variableType);
    bool TryParse(string value, VariableType variableType, out object result);
}
