namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Registers through which the clock of the device is read and set.
    /// </summary>
    public class TimeContainer
    {
        public TimeContainer(ushort timeReadModbusRegister, ushort timeWriteReadModbusRegister,
            ushort timeZoneModbusRegister, ushort triggerModbusRegister, int registerGroupValue,
            int registerGroupDuration, int registerGroupQuantity)
        {
            TimeReadModbusRegister = timeReadModbusRegister;
            TimeWriteReadModbusRegister = timeWriteReadModbusRegister;
            TimeZoneModbusRegister = timeZoneModbusRegister;
            TriggerModbusRegister = triggerModbusRegister;
            TimeReadValueSize = registerGroupValue;
            TimeWriteValueSize = registerGroupValue + registerGroupDuration;
            TimeZoneValueSize = registerGroupQuantity;
        }

        public ushort TimeReadModbusRegister { get; }

        public ushort TimeWriteReadModbusRegister { get; }

        public ushort TimeZoneModbusRegister { get; }

        public ushort TriggerModbusRegister { get; }

        /// <summary>
        /// Registers that the current time takes.
        /// </summary>
        public int TimeReadValueSize { get; }

        /// <summary>
        /// Registers that a new time and the time it holds take.
        /// </summary>
        public int TimeWriteValueSize { get; }

        /// <summary>
        /// Registers that the time zone takes.
        /// </summary>
        public int TimeZoneValueSize { get; }
    }
}
