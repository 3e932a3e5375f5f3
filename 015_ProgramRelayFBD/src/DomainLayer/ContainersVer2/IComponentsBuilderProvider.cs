using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;
/// <summary>
/// Хранилище компонентов построения описания контейнеров
/// </summary>
public interface IComponentsBuilderProvider
{
    /// <summary>
    /// Создаёт компоненты повествования для построителя описаний контейнеров
    /// </summary>
    /// <param name="program">Программа</param>
    /// <param name="device">Целевое устройство программы</param>
    /// <returns>Компоненты повествования для построителя описаний контейнеров</returns>
    IContainersVer2BuilderFacade CreateBuilderFacade(ProgramCode program, Device device);

    /// <summary>
    /// Создать генератор описания устройства с учётом технического описания целевого устройства
    /// </summary>
    /// <param name="deviceDescription">Параметры целевого устройства</param>
    /// <returns>Генератор описания устройства</returns>
    Generator CreateGenerator(DeviceDescription deviceDescription);
}
