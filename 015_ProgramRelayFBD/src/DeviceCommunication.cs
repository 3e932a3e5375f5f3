/*
 * Wraps an IDevice so that failed writes, failed reads, unexpected read values and loader version
 * mismatches raise InvalidOperationException instead of returning false, while port handling and
 * raw transmission pass straight through. The device description given at construction supplies
 * the expected loader versions.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD
{
	public sealed class DeviceCommunication : IDeviceCommunication
	{
		private readonly IDevice _device;
		private readonly DeviceDescription _deviceDescription;

		public DeviceCommunication(IDevice device, DeviceDescription deviceDescription)
		{
			_device = device;
			_deviceDescription = deviceDescription;
		}

		public void WriteParameter(IParameter parameter, string failureMessage)
		{
			// The cast requires a Parameter instance, so any other IParameter implementation
			// throws InvalidCastException before the device is touched.
			if (!_device.WriteParameter((Parameter) parameter))
				throw new InvalidOperationException(failureMessage);
		}

		public void SendLoadCmd(bool isChecking = false)
		{
			_device.SendLoadCmd(isChecking);
		}

		public void CheckParameterValue(IParameter parameter, IEnumerable<string> values, string failureMessage)
		{
			// A failed read reports the parameter's own Error text, not failureMessage.
			if (!_device.ReadParameter((Parameter) parameter))
				throw new InvalidOperationException(parameter.Error);

			// Throws when the read value matches none of the accepted values, compared
			// case-insensitively; an empty values sequence always throws, because All is true on
			// empty input.
			if (values.All(item => !string.Equals(parameter.Value, item, StringComparison.OrdinalIgnoreCase)))
				throw new InvalidOperationException(failureMessage);
		}

		public void OpenPort()
		{
			_device.OpenPort();
		}

		public bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte)
		{
			return _device.Transmit(dataSend, out dataReceive, endByte);
		}

		public bool TryClosePort()
		{
			return _device.TryClosePort();
		}

		public void CheckLoaderDeviceVersions(ushort loaderDeviceVersion, ushort loaderVersion)
		{
			// The device version is checked before the loader version, so when both differ only
			// the device mismatch is reported.
			if (_deviceDescription.LoaderDeviceVersion != loaderDeviceVersion)
			{
				throw new InvalidOperationException(string.Format(
					Properties.Resources.String289, loaderDeviceVersion, _deviceDescription.LoaderDeviceVersion));
			}
			if (_deviceDescription.LoaderVersion != loaderVersion)
			{
				throw new InvalidOperationException(string.Format(
					Properties.Resources.String290, loaderVersion, _deviceDescription.LoaderVersion));
			}
		}
	}
}
