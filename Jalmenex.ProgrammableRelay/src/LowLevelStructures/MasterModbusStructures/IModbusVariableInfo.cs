namespace Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures
{
    /// <summary>
    /// A variable that the Modbus master of the relay reads or writes.
    /// </summary>
    public interface IModbusVariableInfo
    {
    }
}
