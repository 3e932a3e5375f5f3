/*
 * Serves a device with no expansion slots. Switching to the head device returns the main device
 * that was passed to the base class, and switching to any slot throws.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.DataCollectors
{
    /// <summary>
    /// Прибор без слотов расширения: связь всегда идет с головным прибором.
    /// </summary>
    internal sealed class SwitchToSingleDeviceService : BaseSwitchToEachDeviceService
    {
        public SwitchToSingleDeviceService(Device mainDevice)
            : base(mainDevice)
        {
        }

        public override Device SwitchToHeadDevice()
        {
            return _mainDevice;
        }

        public override IDevice SwitchToDevice(uint slotNumber, string name)
        {
            // The slot number becomes the exception message.
            throw new NotSupportedException(slotNumber.ToString());
        }
    }
}
