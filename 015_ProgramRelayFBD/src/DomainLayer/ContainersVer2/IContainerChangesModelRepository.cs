using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий изменений моделей контейнеров
/// </summary>
public interface IContainerChangesModelRepository
{
    /// <summary>
    /// Сохранить изменения модели контейнера
    /// </summary>
    /// <param name="containerChange">Модель с описанием изменений в контейнере</param>
    /// <param name="deviceInstanceUId">идентификатор экземпляра устройства</param>
    void Store(IContainerModel containerChange, Guid deviceInstanceUId);

    /// <summary>
    /// Получить все изменения моделей контейнеров для заданного в параметре экземпляра устройства
    /// </summary>
    /// <param name="deviceInstanceUId">тдентификатор экземпляра устройства</param>
    /// <returns>Все изменения моделей контейнеров</returns>
    IEnumerable<IContainerModel> LoadAllByDeviceInstanceId(Guid deviceInstanceUId);

    /// <summary>
    /// Получить модель изменения контейнера по имени экземпляра устройства
    /// </summary>
    /// <param name="containerName">Название контейнера</param>
    /// <param name="deviceInstanceUId">Идентификатор экземпляра устройства</param>
    /// <returns>Модель изменения контейнера по имени экземпляра устройства</returns>
    IContainerModel? LoadByContainerName(string containerName, Guid deviceInstanceUId);

    /// <summary>
    /// Removes every container change stored under this container name for the given device
    /// instance. Changes for the same name on other device instances stay.
    /// </summary>
    void RemoveAllByContainerName(string containerName, Guid deviceInstanceUId);

    /// <summary>
    /// Stores one linker change for the given device instance. LoadLinkerChangesFromAllDevices then
    /// returns the changes of all instances together.
    /// </summary>
    void StoreLinkerChange(LinkerChange linkerChangesModel, Guid deviceInstanceUId);

    /// <summary>
    /// Получить модели изменения компоновщика из всех устройств
    /// </summary>
    /// <returns>Модели изменения компоновщика из всех устройств</returns>
    IEnumerable<LinkerChange> LoadLinkerChangesFromAllDevices();

    /// <summary>
    /// Сохранить модель восстановления контейнера по умолчанию
    /// </summary>
    /// <param name="models">Модель восстановления контейнера по умолчанию</param>
    void StoreRollingBackModel(RollingBackContainerModel models);

    /// <summary>
    /// Удалить модели отката изменений по заданному контейнеру
    /// </summary>
    /// <param name="deviceInstanceUid">Идентификатор экземпляра устройства</param>
    /// <param name="containerName">Имя описываемого контейнра</param>
    void RemoveRollingBackModels(Guid deviceInstanceUid, string containerName);
}
