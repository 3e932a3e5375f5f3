/*
 * Value object for master mode that holds slave devices, device interfaces and a slave-count
 * ceiling between 0 and 32. The constructor copies both sequences into private lists, so later
 * changes to the caller's collections do not reach this object. Equality yields the ceiling, then
 * each slave device, then each interface, in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    internal sealed class DeviceMasterMode : ValueObject<DeviceMasterMode>
    {
        private readonly List<DeviceInterface> _deviceInterfaces;
        private readonly List<SlaveDevice> _slaveDevices;
        public int MaxSlaveDeviceCount { get; }

        public DeviceMasterMode(IEnumerable<SlaveDevice> slaveDevices, IEnumerable<DeviceInterface> deviceInterfaces,
                                int maxSlaveDeviceCount = 32)
        {
            // The range is inclusive, so 0 and 32 pass and 33 throws; when the argument is left
            // out it is 32.
            if ((maxSlaveDeviceCount >= 0) && (maxSlaveDeviceCount <= 32))
            {
                MaxSlaveDeviceCount = maxSlaveDeviceCount;
                _deviceInterfaces = deviceInterfaces.ToList();
                _slaveDevices = slaveDevices.ToList();
                return;
            }

            throw new ArgumentOutOfRangeException(nameof(maxSlaveDeviceCount));
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return MaxSlaveDeviceCount;
            foreach (var slaveDevice in _slaveDevices)
            {
                yield return slaveDevice;
            }

            foreach (var deviceInterface in _deviceInterfaces)
            {
                yield return deviceInterface;
            }
        }

        /// <summary>
        /// These return the stored lists themselves, not copies.
        /// </summary>
        internal IEnumerable<DeviceInterface> GetDeviceInterfaces() => _deviceInterfaces;

        internal IEnumerable<SlaveDevice> GetSlaveDevices() => _slaveDevices;
    }
}
