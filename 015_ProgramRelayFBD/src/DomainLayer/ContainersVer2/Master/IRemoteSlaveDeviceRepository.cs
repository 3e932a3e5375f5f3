namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

/// <summary>
/// Репозиторий неизменяемых данных о внешних устройствах для передачи в компилятор
/// </summary>
public interface IRemoteSlaveDeviceRepository
{
    /// <summary>
    /// Загрузить модель устройства по уникальному идентификатору
    /// </summary>
    /// <param name="deviceUniqueId">Уникальный идентификатор устройства</param>
    /// <returns>Информация об устройстве</returns>
    RemoteSlaveDeviceModel GetByUniqueId(Guid deviceUniqueId);

    /// <summary>
    /// Добавить модель устройства
    /// </summary>
    /// <param name="model">Добавляемая модель</param>
    void Add(RemoteSlaveDeviceModel model);

    /// <summary>
    /// Удалить модель устройства
    /// </summary>
    /// <param name="deviceUniqueId">Уникальный идентификатор устройства</param>
    void RemoveByDeviceUId(Guid deviceUniqueId);

    /// <summary>
    /// Загрузить все модели устройств
    /// </summary>
    /// <returns>Все модели устройств</returns>
    IEnumerable<RemoteSlaveDeviceModel> GetAll();

    /// <summary>
    /// Загрузить все модели устройств заданного интерфейса
    /// </summary>
    /// <param name="interfaceName">Имя интерфейса</param>
    /// <returns>Все модели устройств</returns>
    IEnumerable<RemoteSlaveDeviceModel> GetByInterfaceName(string interfaceName);
}
