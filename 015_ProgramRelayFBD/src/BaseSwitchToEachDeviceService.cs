namespace ProgramRelayFBD
{
    /// <summary>
    /// Переключает связь между головным прибором и модулями в его слотах.
    /// </summary>
    public abstract class BaseSwitchToEachDeviceService
    {
        protected readonly Device _mainDevice;

        protected BaseSwitchToEachDeviceService(Device mainDevice)
        {
            _mainDevice = mainDevice;
        }

        public abstract Device SwitchToHeadDevice();

        public abstract IDevice SwitchToDevice(uint slotNumber, string name);
    }
}
