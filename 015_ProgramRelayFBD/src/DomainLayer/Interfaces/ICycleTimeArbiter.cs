namespace ProgramRelayFBD.DomainLayer.Interfaces;

/// <summary>
/// Арбитр минимального времени цикла для функциональных элементов
/// </summary>
public interface ICycleTimeArbiter
{
    /// <summary>
    /// Получить минимальное время цикла симулятора
    /// </summary>
    uint GetSimulatorMinCycleTime();

    /// <summary>
    /// Returns the full path as a string.
    /// </summary>
    string ToFullPathString();
}
