namespace Jalmenex.ProgrammableRelay.ModbusDefinitions
{
    /// <summary>
    /// A variable that the Modbus master of the relay reads or writes.
    /// </summary>
    public interface IModbusVariableInfo
    {
    }
}
