namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// AUTOPARAM of a container: the first Modbus register of its parameters and the offset
    /// between the registers of two neighbouring instances.
    /// </summary>
    public sealed class AutoParamSettings
    {
        public AutoParamSettings(int startModbusRegister, int expOffset)
        {
            StartModbusRegister = startModbusRegister;
            ExpOffset = expOffset;
        }

        public int StartModbusRegister { get; }

        public int ExpOffset { get; }
    }
}
