using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Firmwares;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Базовый класс для записи прошивки.
    /// </summary>
    public abstract class BaseWriteFirmwareService
    {
        private readonly IReadDeviceFirmwareVersionService _readDeviceFirmwareVersionService;

        /// <summary>
        /// Инициализирует новый экземпляр класcа <see cref="BaseWriteFirmwareService"/>.
        /// </summary>
        /// <param name="readDeviceFirmwareVersionService">Сервис чтения версии устройства.</param>
        protected BaseWriteFirmwareService(IReadDeviceFirmwareVersionService readDeviceFirmwareVersionService)
        {
            _readDeviceFirmwareVersionService = readDeviceFirmwareVersionService;
        }

        /// <summary>
        /// Проверяет необходимость записи прошивки на устройство.
        /// </summary>
        /// <param name="firmwareVersion">Версия прошивки в контейнере.</param>
        /// <param name="device">Устройство, на которое будет записываться прошивка.</param>
        /// <param name="deviceName">Имя устройства, на которое будет записываться прошивка.</param>
        /// <returns>
        /// Значение <see langword="true" />, если не требуется записывать прошивку на устройство;
        /// <see langword="false"/> в противном случае.
        /// </returns>
        public async Task<bool> ShouldNotWriteFirmware(FirmwareVersion firmwareVersion, IDevice device,
            string deviceName)
        {
            // The firmware is read back from the device on every call; the check is only as
            // current as this read.
            var version = await _readDeviceFirmwareVersionService.ReadByDevice(device, deviceName);
            // True means the device already runs the container version, so writing can be skipped.
            return IsFirmwareEqual(firmwareVersion, version);
        }

        /// <summary>
        /// Проверяет, была ли записана прошивка на устройство.
        /// </summary>
        /// <param name="device">Устройство, на которое должна была записаться прошивка.</param>
        /// <param name="deviceName">Имя устройства, на которое должна была записаться прошивка.</param>
        /// <param name="firmwareVersion">Версия прошивки в контейнере.</param>
        public async Task CheckDeviceFirmware(IDevice device, string deviceName, FirmwareVersion firmwareVersion)
        {
            // Used after writing: any version other than the container one means the write did not
            // take.
            if (!await ShouldNotWriteFirmware(firmwareVersion, device, deviceName))
            {
                throw new FirmwareNotWrittenException(string.Format(Resources.FirmwareUpdateFailure, deviceName));
            }
        }

        /// <summary>
        /// Equality is decided by FirmwareVersion.Equals; a newer device version also counts as
        /// different.
        /// </summary>
        private static bool IsFirmwareEqual(FirmwareVersion firmwareVersion, FirmwareVersion deviceVersion)
        {
            return firmwareVersion.Equals(deviceVersion);
        }
    }
}
