namespace ProgramRelayFBD.DomainLayer;

/// <summary>
/// Тип подключения загрузки
/// </summary>
public enum ConnectionType
{
    /// <summary>
    /// Нет соединения
    /// </summary>
    None,

    /// <summary>
    /// Последовательный порт
    /// </summary>
    SerialPort,

    /// <summary>
    /// Ethernet
    /// </summary>
    Ethernet
}
