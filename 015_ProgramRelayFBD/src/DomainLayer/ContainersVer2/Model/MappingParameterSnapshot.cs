using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// State of a parameter of the mapping of a variable, with the id of the variable it belongs
    /// to; it goes to the project file and to the clipboard.
    /// </summary>
    [Serializable]
    public sealed class MappingParameterSnapshot
    {
        public Guid EntityUniqueId { get; init; }

        public Guid VariableInfoUniqueId { get; init; }

        public string Name { get; init; }

        public VariableType VariableType { get; init; }

        public object MinValue { get; init; }

        public object MaxValue { get; init; }

        public bool IsVisible { get; init; }

        public bool IsEditable { get; init; }

        public bool IsArchivable { get; init; }

        public MappingTypeEnum MappingType { get; init; }

        public string Path { get; init; }

        public List<string> EnumValues { get; init; }
    }
}
