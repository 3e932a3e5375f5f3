namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Where the Modbus registers of automatically placed parameters start: the first register
    /// and the offset between instances of a container.
    /// </summary>
    public sealed class AutoParamData
    {
        public AutoParamData(int startModbusRegister, int expOffset)
        {
            StartModbusRegister = startModbusRegister;
            ExpOffset = expOffset;
        }

        public int StartModbusRegister { get; }

        public int ExpOffset { get; }
    }
}
