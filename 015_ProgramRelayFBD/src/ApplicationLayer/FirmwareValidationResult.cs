/*
 * Immutable result of a firmware check. It holds the pass flag, the firmware version found, a
 * message for the user and a loader device version. ChangeLoaderDeviceVersion brings a device
 * description in line with that loader version.
 */
using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer
{
    public sealed class FirmwareValidationResult
    {
        private readonly ushort _actualLoaderDeviceVersion;

        public bool IsValid { get; }

        public Version ActualFirmwareVersion { get; }

        public string PromptMessage { get; }

        public FirmwareValidationResult(bool isValid, Version actualFirmwareVersion, string promptMessage, ushort actualLoaderDeviceVersion)
        {
            IsValid = isValid;
            ActualFirmwareVersion = actualFirmwareVersion;
            PromptMessage = promptMessage;
            _actualLoaderDeviceVersion = actualLoaderDeviceVersion;
        }

        internal DeviceDescription ChangeLoaderDeviceVersion(DeviceDescription deviceDescription)
        {
            // When the versions already match, the same description instance is returned;
            // otherwise the result of the description's own ChangeLoaderDeviceVersion is returned.
            if (_actualLoaderDeviceVersion == deviceDescription.LoaderDeviceVersion)
            {
                return deviceDescription;
            }
            return deviceDescription.ChangeLoaderDeviceVersion(_actualLoaderDeviceVersion);
        }
    }
}
