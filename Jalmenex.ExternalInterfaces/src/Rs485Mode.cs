namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Role of the relay on a Modbus network.
    /// </summary>
    public enum Rs485Mode
    {
        Master,
        Server,
        SybMaster
    }
}
