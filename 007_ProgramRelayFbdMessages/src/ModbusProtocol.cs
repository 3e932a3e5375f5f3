/*
 * Modbus protocol variants, each given an explicit value, with None as 0.
 */
namespace ProgramRelayFbd.Messages
{
    public enum ModbusProtocol
    {
        None = 0,
        Rtu = 1,
        Ascii = 2,
        TcpIp = 3
    }
}
