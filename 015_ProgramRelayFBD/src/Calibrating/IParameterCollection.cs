namespace ProgramRelayFBD.Calibrating;

/// <summary>
/// Коллекция параметров
/// </summary>
public interface IParameterCollection
{
    /// <summary>
    /// Параметры Ключ: Устройство Значение: Параметры
    /// </summary>
    public Dictionary<string, Parameter[]> Parameters
    {
        // Keyed by device name; each device maps to its own array of parameters.
        get;
    }
}
