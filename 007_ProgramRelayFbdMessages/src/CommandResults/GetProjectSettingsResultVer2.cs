/*
 * Returns a fuller set of project settings as a command result: loader and device versions, device
 * name, DevValue, firmware version and bytes, container version, code page, firmware address and
 * SCP support. The constructor copies all eleven arguments unchanged into read-only properties,
 * with no checks, so null strings or arrays pass straight through.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    public class GetProjectSettingsResultVer2 : CommandResult
    {
        public GetProjectSettingsResultVer2(
            bool? useProgramProtection,
            ushort loaderDeviceVersion,
            ushort loaderVersion,
            string deviceName,
            string devValue,
            string firmwareVersion,
            byte[] firmware,
            int deviceContainersVersion,
            int codePage,
            ushort? firmwareAddress,
            bool isScpProtocolSupported)
        {
            UseProgramProtection = useProgramProtection;
            LoaderDeviceVersion = loaderDeviceVersion;
            LoaderVersion = loaderVersion;
            DeviceName = deviceName;
            DevValue = devValue;
            FirmwareVersion = firmwareVersion;
            // The array is kept by reference, not copied, so a caller that changes it afterwards
            // changes what this result exposes.
            Firmware = firmware;
            DeviceContainersVersion = deviceContainersVersion;
            CodePage = codePage;
            FirmwareAddress = firmwareAddress;
            IsScpProtocolSupported = isScpProtocolSupported;
        }
        /// <summary>
        /// Null is a third state besides true and false, so readers must handle it separately.
        /// </summary>
        public bool? UseProgramProtection { get; }
        public ushort LoaderDeviceVersion { get; }
        public ushort LoaderVersion { get; }
        public string DeviceName { get; }

        public string DevValue { get; }
        public string FirmwareVersion { get; }

        public byte[] Firmware { get; }
        public int DeviceContainersVersion { get; }
        public int CodePage { get; }
        /// <summary>
        /// Null is distinct from address 0, so test HasValue before reading the value.
        /// </summary>
        public ushort? FirmwareAddress { get; }

        public bool IsScpProtocolSupported { get;}
    }
}
