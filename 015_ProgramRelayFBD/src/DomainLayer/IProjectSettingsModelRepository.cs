using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.UnitOfWork;
using Jalmenex.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer;
/// <summary>
/// Репозиторий для проекта
/// </summary>
public interface IProjectSettingsModelRepository
{
    /// <summary>
    /// Добавит модель в проект.
    /// </summary>
    /// <param name="modelInfo">Добавляемая модель.</param>
    /// <param name="session">Сессия сохранения данных.</param>
    void Add(IModelInfo modelInfo, ISession? session = null);

    /// <summary>
    /// Добавить модель, если такой типа еще не было
    /// </summary>
    /// <param name="model">Модель для добавления</param>
    void AddIfNotExistByType(IModelInfo model);

    /// <summary>
    /// Получить все модели информации о проекте.
    /// </summary>
    /// <returns>Все модели информации о проекте.</returns>
    IEnumerable<IModelInfo> GetAll();

    /// <summary>
    /// Получить единственную модель информации о проекте.
    /// </summary>
    /// <returns>Единственная модель информации о проекте в формате, отличном от базового.</returns>
    TModel GetOnlyOneModel<TModel>() where TModel : IModelInfo;

    /// <summary>
    /// Удалить все сцепки с ошибкой в маппинг параметрах
    /// </summary>
    void RemoveMappingParameterModels();

    /// <summary>
    /// Удалить все объекты по типу
    /// </summary>
    void RemoveAllByType(Type modelType);

    /// <summary>
    /// Удалить объект из репозитория
    /// </summary>
    void Remove(IModelInfo model);

    /// <summary>
    /// Очистить все
    /// </summary>
    void Clear();

    /// <summary>
    /// Проверить, содержится ли объект в репозитории
    /// </summary>
    /// <param name="modelInfo">Проверяемый объект</param>
    /// <returns>Есть в репозитории или нет</returns>
    bool Contains(IModelInfo modelInfo);

    /// <summary>
    /// получить модели расширения устройства
    /// </summary>
    IEnumerable<IDeviceModuleModelInfo> GetDeviceExtensionModels();

    /// <summary>
    /// Получить модель расширения с заданным ID
    /// </summary>
    IDeviceModuleModelInfo GetDeviceExtensionModelById(Guid deviceExtensionModelUId);

    /// <summary>
    /// Получить главную модель устройства
    /// </summary>
    DeviceModel GetMainDeviceInstance();

    /// <summary>
    /// Получить модель устройства с заданным Uid
    /// </summary>
    /// <returns>Модель устройства</returns>
    IDeviceInstance GetDeviceInstancelById(Guid deviceInstanceUId);

    /// <summary>
    /// Получить все модели устройств
    /// </summary>
    /// <returns>Все модели устройств</returns>
    IEnumerable<IDeviceInstance> GetAllDeviceInstances();

    /// <summary>
    /// Получить все модели устройств RS485
    /// </summary>
    /// <returns>Все модели устройств</returns>
    IEnumerable<IRs485DeviceInfo> GetRs485Devices();

    /// <summary>
    /// Получить модели устройств MODBUS
    /// </summary>
    /// <returns>Модели устройств</returns>
    IEnumerable<IModbusDevice> GetAllModbusDevices();

    /// <summary>
    /// Получить модели заказных протоколов MODBUS
    /// </summary>
    /// <returns>Модели протоколов MODBUS</returns>
    IEnumerable<IModbusProtocolInterfaceInfo> GetModbusProtocolInterfaces();

    /// <summary>
    /// Получить модель экрана по умолчанию
    /// </summary>
    /// <returns>Модель экрана</returns>
    IScreenModel GetScreenModel();

    /// <summary>
    /// Получить модель начальных значениях ALGORITHM
    /// </summary>
    /// <returns>облать свойств</returns>
    IAlgorithmModelProperties GetAlgorithmModelProperties();
}
