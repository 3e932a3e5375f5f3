using Jalmenex.ProgrammableRelay.Containers;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;

/// <summary>
/// Служба обновления изменений в параметрах контейнера
/// </summary>
public interface IUpdateContainerParameterChangesService
{
    /// <summary>
    /// Обновить изменения заданных параметров
    /// </summary>
    void UpdateChangedParameters(
        IEnumerable<ChangedParameterFromContainer> changedParametersFromContainers,
        IReadOnlyList<ContainerDescription> containersDescriptions);
}
