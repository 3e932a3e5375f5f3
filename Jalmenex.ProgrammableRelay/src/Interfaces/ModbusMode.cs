namespace Jalmenex.ProgrammableRelay.Interfaces
{
    /// <summary>
    /// Role of the relay on a Modbus interface.
    /// </summary>
    public enum ModbusMode
    {
        /// <summary>
        /// The relay polls the devices.
        /// </summary>
        Master,

        /// <summary>
        /// The relay answers a master.
        /// </summary>
        Slave
    }
}
