namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Wraps a device's position on the bus so it is not mixed up with other unsigned numbers. All
    /// conversions are explicit.
    /// </summary>
    public struct DevicePositionOnBus
    {
        /// <summary>
        /// Позиция устройства на шине
        /// </summary>
        public uint PositionOnBus => _devicePosition;

        private readonly uint _devicePosition;

        public DevicePositionOnBus(
            uint devicePositionOnBus)
        {
            _devicePosition = devicePositionOnBus;
        }

        #region Casts

        /// <summary>
        /// Каст типа <see cref="uint"/> к <see cref="DevicePositionOnBus"/>
        /// </summary>
        /// <param name="devicePositionOnBus">Позиция устройства на шине</param>
        public static explicit operator DevicePositionOnBus(
            uint devicePositionOnBus)
        {
            return new DevicePositionOnBus(devicePositionOnBus);
        }

        /// <summary>
        /// Каст типа <see cref="int"/> к <see cref="DevicePositionOnBus"/>
        /// </summary>
        /// <param name="devicePositionOnBus">Позиция устройства на шине</param>
        public static explicit operator DevicePositionOnBus(
            int devicePositionOnBus)
        {
            // Unchecked conversion. A negative int becomes a large value, for example -1 becomes
            // 4294967295.
            return new DevicePositionOnBus((uint)devicePositionOnBus);
        }

        /// <summary>
        /// Каст типа <see cref="DevicePositionOnBus"/> к <see cref="uint"/>
        /// </summary>
        /// <param name="devicePositionOnBus">Позиция устройства на шине</param>
        public static explicit operator uint(
            DevicePositionOnBus devicePositionOnBus)
        {
            return devicePositionOnBus._devicePosition;
        }

        #endregion
    }
}
