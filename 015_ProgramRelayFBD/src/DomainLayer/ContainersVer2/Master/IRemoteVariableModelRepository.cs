using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

/// <summary>
/// Репозиторий неизменяемых данных об удаленных переменных для передачи в компилятор
/// </summary>
public interface IRemoteVariableModelRepository
{
    /// <summary>
    /// Загрузить модель удаленной переменной по уникальному идентификатору
    /// </summary>
    /// <param name="variableUniqueId">Уникальный идентификатор удаленной переменной</param>
    /// <param name="deviceUniqueId">Идентификатор устройства</param>
    /// <returns>Информация об удаленной переменной</returns>
    RemoteVariableModel Load(Guid variableUniqueId, Guid deviceUniqueId);

    /// <summary>
    /// Сохранить модель удаленной переменной
    /// </summary>
    /// <param name="model">Модель</param>
    /// <param name="deviceUniqueId">Идентификатор устройства</param>
    void Store(RemoteVariableModel model, Guid deviceUniqueId);

    /// <summary>
    /// Удалить модель удаленной переменной по идентификатору
    /// </summary>
    /// <param name="variableUniqueId">Уникальный идентификатор удаленной переменной</param>
    /// <param name="deviceUniqueId">Идентификатор устройства</param>
    void RemoveByUniqueId(Guid variableUniqueId, Guid deviceUniqueId);

    /// <summary>
    /// Загрузить все модели удаленной переменной для заданного идентификатора устройства
    /// </summary>
    /// <param name="deviceUniqueId">Идентификатор устройства</param>
    /// <returns>Все модели удаленной переменной</returns>
    IEnumerable<RemoteVariableModel> LoadAll(Guid deviceUniqueId);

    /// <summary>
    /// Загрузить первую модель переменной по идентификатору исходной переменной модели
    /// </summary>
    /// <param name="variableUniqueId">Уникальный идентификатор удаленной переменной</param>
    /// <returns>Модель с заданным ID</returns>
    RemoteVariableModel LoadByVariableModelUniqueIdOnly(Guid variableUniqueId);
}
