using Jalmenex.ProgrammableRelay.Containers;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;

/// <summary>
/// Служба воссоздания ссылок
/// </summary>
public interface IRecreateReferencesService
{
    /// <summary>
    /// Выбрать ссылки для дальнейшего воссоздания
    /// </summary>
    /// <param name="referencesToDelete">Коллекция ссылок, являющихся кандидатами на удаление</param>
    /// <param name="containersDescriptions">Описания контейнеров</param>
    /// <returns>Коллекция ссылок</returns>
    IEnumerable<VariableReferenceFromContainer> SelectRecreatedReferences(
        IEnumerable<VariableReferenceFromContainer> referencesToDelete,
        IReadOnlyList<ContainerDescription> containersDescriptions);

    /// <summary>
    /// Воссоздать ссылки в контейнерах
    /// </summary>
    /// <param name="references">Коллекция ссылок на переменные</param>
    /// <param name="containersDescriptions">Описания контейнеров</param>
    Task RecreateReferencesByContainers(
        IEnumerable<VariableReferenceFromContainer> references,
        IEnumerable<ContainerDescription> containersDescriptions);
}
