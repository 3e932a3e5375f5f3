/*
 * Looks up firmware for a device description in two repositories, first the internal one and then
 * the device packet one. If neither returns firmware, it throws InvalidOperationException naming
 * the device.
 */
using System;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer
{
    public class GetFirmwareService : IGetFirmwareService
    {
        private readonly IFirmwareRepository _internalRepo;
        private readonly IFirmwareRepository _devicePacketRepo;

        /// <summary>
        /// Neither repository is null-checked; a null one fails when it is first queried.
        /// </summary>
        public GetFirmwareService(IFirmwareRepository internalRepo, IFirmwareRepository devicePacketRepo)
        {
            _internalRepo = internalRepo;
            _devicePacketRepo = devicePacketRepo;
        }

        public Firmware GetByDeviceDescription(DeviceDescription deviceDescription)
        {
            return _internalRepo.LoadByDeviceDescription(deviceDescription) ??
                   _devicePacketRepo.LoadByDeviceDescription(deviceDescription) ??
                   throw new InvalidOperationException(string.Format(Resources.FirmwareNotFound, deviceDescription.Name));
        }
    }
}
