namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

/// <summary>
/// Физический интерфейс
/// </summary>
public enum InterfaceType
{
    /// <summary>
    /// RS485
    /// </summary>
    RS485,

    /// <summary>
    /// Ethernet
    /// </summary>
    Ethernet
}

/// <summary>
/// Протокол MODBUS
/// </summary>
public enum ModbusProtocol
{
    /// <summary>
    /// Без протокола
    /// </summary>
    None,

    /// <summary>
    /// Rtu
    /// </summary>
    Rtu,

    /// <summary>
    /// Ascii
    /// </summary>
    Ascii,

    /// <summary>
    /// TcpIp
    /// </summary>
    TcpIp
}
