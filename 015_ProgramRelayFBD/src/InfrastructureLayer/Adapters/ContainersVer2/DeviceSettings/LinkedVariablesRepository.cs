/*
 * Indexes non-array variables by the device instance parameters that their container references
 * point to. A settings parameter can then be mapped back to its linked variable, and unknown
 * parameters give null.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;

internal sealed class LinkedVariablesRepository
{
    private readonly Dictionary<DeviceInstanceParameter, BaseVariableInfo> _variableInfos;

    internal LinkedVariablesRepository(IEnumerable<BaseVariableInfo> variableInfos)
    {
        // ToDictionary throws ArgumentException if two references resolve to the same
        // DeviceInstanceParameter.
        _variableInfos = variableInfos.Where(variable => variable is not IArrayVariableInfo)
            .SelectMany(variable => variable.GetReferences().OfType<DomainLayer.ContainersVer2.References.VariableReferenceFromContainer>().Select(reference => (DeviceInstanceParameter.FromVariableReference(reference), variable)))
            .ToDictionary(item => item.Item1, item => item.Item2);
    }

    public BaseVariableInfo? GetByDeviceInstanceParameter(DeviceInstanceParameter parameter)
    {
        return _variableInfos.GetValueOrDefault(parameter);
    }
}
