using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Обработчик событий со стороны модулей расширения устройства
/// </summary>
public interface IDeviceExtensionEventsHandler
{
    /// <summary>
    /// Обработчик уникального события удаления выбранного модуля расширения
    /// </summary>
    /// <param name="args">Аргументы события</param>
    void ExtensionModuleRemovingEventHandler(DeviceExtensionModelRemovingEvent args);

    /// <summary>
    /// Обработчик уникального события перемещения модуля расширения из одного слота в другой
    /// </summary>
    /// <param name="args">Аргументы события</param>
    void ExtensionModuleSlotChangedEventHandler(DeviceExtensionSlotChangedEvent args);
}
