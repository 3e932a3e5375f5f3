using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Containers;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
///     Репозиторий контейнеров
/// </summary>
public interface IContainerRepository
{
    /// <summary>
    /// Загрузить контейнер по его имени
    /// </summary>
    /// <exception cref="Exceptions.FileContainerRepositoryException"> Не удалось загрузить контейнер из файла</exception>
    ContainerDescriptor LoadContainerByName(string containerName);

    /// <summary>
    /// Загрузить логический контейнер
    /// </summary>
    ContainerDescriptor LoadLogicContainer();

    /// <summary>
    /// Контейнер по имени в том виде, в каком его задает шаблон, без изменений проекта.
    /// </summary>
    ContainerDescriptor LoadContainerTemplateByName(string containerName);

    /// <summary>
    /// Сохранить контейнер
    /// </summary>
    /// <param name="containerDescriptor">Контейнер</param>
    void StoreContainer(ContainerDescriptor containerDescriptor);

    /// <summary>
    /// Сохранить логический контейнер
    /// </summary>
    /// <param name="logicDescriptor">Контейнер</param>
    void StoreLogicContainer(ContainerDescriptor logicDescriptor);
    
    /// <summary>
    /// Returns every container whose description satisfies the specification. An empty result means
    /// no container matched.
    /// </summary>
    IEnumerable<ContainerDescriptor> LoadContainersBySpecification(
        ISpecification<ContainerDescription> specification);
}
