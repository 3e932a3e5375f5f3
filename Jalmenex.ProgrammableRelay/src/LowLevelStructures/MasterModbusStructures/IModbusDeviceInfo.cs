namespace Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures
{
    /// <summary>
    /// A device that the Modbus master of the relay polls.
    /// </summary>
    public interface IModbusDeviceInfo
    {
    }
}
