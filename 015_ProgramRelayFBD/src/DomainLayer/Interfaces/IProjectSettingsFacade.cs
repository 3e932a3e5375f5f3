using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

/// <summary>
/// Интерфейс, который должен реализовывать указанный наследник для
/// возможного тестирования текущих реализаций, потому что используется
/// публичное наследование, без возможности переопределения
/// и позволяет загружать по умолчанию необходимые данные
/// 
/// Необходимо использовать в тестах вместо ProjectSettings
/// </summary>
public interface IProjectSettingsFacade : IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier
{
    /// <summary>
    /// Check this first; GetProgramKeyValueFromFile is only meaningful when the file exists.
    /// </summary>
    bool HasProjectProgramKeyFile();

    uint GetProgramKeyValueFromFile();

    /// <summary>
    /// Writes the settings to the device through the programming presenter.
    /// </summary>
    void StoreToDevice(ProgrammingPresenter programmingPresenter);
}
