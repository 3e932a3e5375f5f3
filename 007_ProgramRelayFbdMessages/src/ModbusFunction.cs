/*
 * Modbus function choices; None is 0, and the other members follow in declared order.
 */
namespace ProgramRelayFbd.Messages
{
    public enum ModbusFunction
    {
        None,
        OxO1,
        OxO2,
        OxO3,
        OxO4,
        OxO5,
        OxO6,
        Ox1O,
        OxOf
    }
}
