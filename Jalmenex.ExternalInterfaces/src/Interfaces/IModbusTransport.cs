namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Modbus link to the device that the host lends to modules.
    /// </summary>
    public interface IModbusTransport
    {
    }
}
