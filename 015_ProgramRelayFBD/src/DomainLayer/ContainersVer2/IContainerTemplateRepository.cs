using Jalmenex.DeviceContainersVer2.Entities;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
///     Репозиторий шаблонов контейнеров
/// </summary>
public interface IContainerTemplateRepository
{
    /// <summary>
    ///     Загрузить шаблон Контейнера по его имени
    /// </summary>
    /// <param name="containerName">Идентификатор контейнера</param>
    /// <param name="deviceDescriptionRepository">Репозиторий описаний устройств</param>
    /// <returns>Шаблон для построения контейнера по описаниям</returns>
    ContainerDescriptor LoadContainerByName(
        string containerName,
        IDeviceDescriptionRepository deviceDescriptionRepository);

    /// <summary>
    ///     Асинхронно загрузить шаблон Контейнера по его имени
    /// </summary>
    /// <param name="containerName">Идентификатор контейнера</param>
    /// <param name="deviceDescriptionRepository">Репозиторий описаний устройств</param>
    /// <returns>Шаблон для построения контейнера по описаниям</returns>
    Task<ContainerDescriptor> LoadContainerByNameAsync(
        string containerName,
        IDeviceDescriptionRepository deviceDescriptionRepository);

    /// <summary>
    /// Loads the logic container template, using device descriptions to build it.
    /// </summary>
    ContainerDescriptor LoadLogicContainer(IDeviceDescriptionRepository deviceDescriptionRepo);

    /// <summary>
    /// Removes all loaded container templates.
    /// </summary>
    void Clear();
}
