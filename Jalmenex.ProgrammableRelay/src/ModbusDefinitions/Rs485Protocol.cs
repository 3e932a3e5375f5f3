namespace Jalmenex.ProgrammableRelay.ModbusDefinitions
{
    /// <summary>
    /// Protocol in which the relay polls the devices of an interface.
    /// </summary>
    public enum Rs485Protocol
    {
        Madm
    }
}
