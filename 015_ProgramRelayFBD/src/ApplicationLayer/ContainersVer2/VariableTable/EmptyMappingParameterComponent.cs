/*
 * Null-object implementation of IMappingParameterComponent for callers that need a component but
 * no real one. Every void method does nothing. ChangeMappingType returns the default enum value,
 * and ChangePath returns an empty string. One shared instance is exposed through Instance.
 */
using Jalmenex.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

public sealed class EmptyMappingParameterComponent : IMappingParameterComponent
{
    /// <summary>
    /// The private constructor leaves Instance as the only way to obtain this type.
    /// </summary>
    private EmptyMappingParameterComponent() { }

    /// <summary>
    /// Created once at type initialization and returned on every access.
    /// </summary>
    public static IMappingParameterComponent Instance { get; } = new EmptyMappingParameterComponent();

    public void ShowPropertiesByVariableUId(Guid variableUId)
    {
    }

    public void ChangeName(string name, Guid variableUId)
    {
    }

    public void ChangeMinimum(string minimum, Guid variableUId, IVariableTypeFormatter formatter)
    {
    }

    public void ChangeMaximum(string maximum, Guid variableUId, IVariableTypeFormatter formatter)
    {
    }

    public void ChangeVisible(Visibility visibility,
        Guid variableUId)
    {
    }

    public void ChangeEditableByNetwork(Editable editable,
        Guid variableUId)
    {
    }

    public void ChangeArchivable(bool archivable, Guid variableUId)
    {
    }

    public MappingTypeEnum ChangeMappingType(
        MappingTypeEnum mappingType,
        Guid variableUId,
        List<(ushort value, string name)> enumValues,
        IVariableTypeFormatter formatter, IRefreshMappingParameterViewModel refreshViewModel)
    {
        // Returns default(MappingTypeEnum), the enum's zero value, whatever mapping type was
        // requested.
        return default;
    }

    public string ChangePath(string path, Guid variableUId)
    {
        // The requested path is ignored and an empty string is returned instead of null.
        return string.Empty;
    }

    public void ChangeEnumValues(
        IEnumerable<(ushort value, string name)> enumValues,
        Guid variableGuid,
        IVariableTypeFormatter formatter, IRefreshMappingParameterViewModel refreshViewModel)
    {
    }
}
