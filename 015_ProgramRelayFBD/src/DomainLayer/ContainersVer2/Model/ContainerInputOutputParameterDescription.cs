using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

/// <summary>
/// Параметр контейнера, который задает режим дополнительного входа или выхода: его дескриптор,
/// контейнер, значение по умолчанию и границы, как они записаны в контейнере, и свойство, которое
/// хранит значение.
/// </summary>
public sealed class ContainerInputOutputParameterDescription : IContainerInputOutputParameterDescription
{
    public ContainerInputOutputParameterDescription(string name, string containerName, string defaultValue, int uniqueId,
        string minValue, string maxValue, string propertyName)
    {
        Name = name;
        ContainerName = containerName;
        DefaultValue = defaultValue;
        UniqueId = uniqueId;
        MinValue = minValue;
        MaxValue = maxValue;
        PropertyName = propertyName;
    }

    public string Name { get; }

    public string ContainerName { get; }

    public string DefaultValue { get; }

    public int UniqueId { get; }

    public string MinValue { get; }

    public string MaxValue { get; }

    public string PropertyName { get; }
}
