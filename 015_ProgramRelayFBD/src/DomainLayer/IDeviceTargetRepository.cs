namespace ProgramRelayFBD.DomainLayer;

/// <summary>
/// Репозиторий целевых устройств развертывания
/// </summary>
public interface IDeviceTargetRepository
{
    /// <summary>
    /// Добавить целевое устройство
    /// </summary>
    public void AddTarget(IDeviceTarget target);

    /// <summary>
    /// Получить устройство МАКРО
    /// </summary>
    public IDeviceTarget GetMacroTarget();

    /// <summary>
    /// Получить устройство по значению свойства DEV
    /// </summary>
    public IDeviceTarget GetByDevValue(string devParameterValue);

    /// <summary>
    /// Получить все, кроме МАКРО
    /// </summary>
    public IEnumerable<IDeviceTarget> GetAllButMacro();

    /// <summary>
    /// Returns every target whose GroupName matches the given name; the result may be empty.
    /// </summary>
    IEnumerable<IDeviceTarget> GetByGroupName(string groupName);
}
