using ProgramRelayFBD.DomainLayer;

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

        /// <summary>
        /// The main device first, then the device on the slot of each module of the
        /// configuration; the enumeration leaves the link switched to the last of them.
        /// </summary>
        public IEnumerable<(ConfigurationItem Configuration, IDevice Device, bool IsMainDevice)> SwitchToEachDevice(DevicesConfiguration devicesConfiguration)
        {
            yield return (devicesConfiguration.GetMainDeviceConfiguration(), SwitchToHeadDevice(), true);

            foreach (var module in devicesConfiguration.GetModuleDeviceConfigurations())
            {
                yield return (module, SwitchToDevice(module.SlotNumber, module.DeviceDescription.Name), false);
            }
        }
    }
}
