namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Role of the relay, or of a device it talks to, on a Modbus network.
    /// </summary>
    public enum Rs485Mode
    {
        Master,
        Server,
        SybMaster,
        Slave,
        Client,
        Control,
        Network,
        Host,
        Self,
        ModbusMaster,
        MasterMode,
        MasterSlave,
        CircuitBreakerDevice
    }
}
