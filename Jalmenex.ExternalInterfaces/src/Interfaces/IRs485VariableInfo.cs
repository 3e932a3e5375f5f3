namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Variable of a device on an RS-485 or Ethernet network.
    /// </summary>
    public interface IRs485VariableInfo : IModbusDeviceVariable
    {
    }
}
