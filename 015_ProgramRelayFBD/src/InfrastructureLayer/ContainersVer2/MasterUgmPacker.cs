/*
 * Builds one colon-separated route line for each remote slave device. Every line starts with the
 * same master input mask, written as four hex digits. The remaining fields are a fixed "0", the
 * device address, an interface mask chosen by slot, the port, a fixed "S" and the protocol letter.
 * Only ASCII or RTU devices in slot 1 or 2 get through. Because Select is lazy, the per-device
 * NotSupportedException and address exceptions are raised while the caller enumerates, not when
 * PackRoutes is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
	internal sealed class MasterUgmPacker
	{
		internal IEnumerable<string> PackRoutes(IEnumerable<RemoteSlaveDeviceModel> remoteSlaveDevices, uint masterInputNumberMask)
		{
			// The allowed range 0x100 to 0x8000 always fits the X4 field below.
			if (masterInputNumberMask < 0x100 || masterInputNumberMask > 0x8000)
			{
				throw new ArgumentOutOfRangeException($@"{Properties.Resources.MasterInputNumberMaskIsOutsideOfAllowedRange}: {masterInputNumberMask:X}");
			}
			return remoteSlaveDevices.Select(
					d => $"{masterInputNumberMask:X4}" +
						":" +
						"0" +
						":" +
						$"{InputSlaveDeviceAddress(d)}" +
						":" +
						$"{OutputInterfaceMask(d)}" +
						":" +
						$"{OutputPort(d)}" +
						":" +
						"S" +
						":" +
						$"{OutputProtocol(d)}");
		}

		private static string InputSlaveDeviceAddress(RemoteSlaveDeviceModel device)
		{
			if (device.Address > 255)
			{
				throw new ArgumentOutOfRangeException($@"{device.Name} - {nameof(device.Address)} {device.Address}");
			}
			// The address is not padded, e.g. 10 gives "A" and 255 gives "FF".
			return $"{device.Address:X}";
		}
		private static string OutputInterfaceMask(RemoteSlaveDeviceModel device)
		{
			if (device.Protocol != ModbusProtocol.Ascii && device.Protocol != ModbusProtocol.Rtu)
			{
				throw new NotSupportedException($@"{device.Name} - {device.Protocol}");
			}
			// Slot 1 maps to "40" and slot 2 to "80". Any other slot throws.
			switch (device.GetSlotNumber())
			{
				case 1:
					return "40";
				case 2:
					return "80";
				default:
					throw new NotSupportedException($@"{device.Name} {nameof(device.GetSlotNumber)} - {device.GetSlotNumber()}");
			}
		}

		private static string OutputPort(RemoteSlaveDeviceModel device)
		{
			if (device.Protocol != ModbusProtocol.Ascii && device.Protocol != ModbusProtocol.Rtu)
			{
				throw new NotSupportedException($@"{device.Name} - {device.Protocol}");
			}
			// Every device accepted by the protocol check gets port "0".
			return "0";
		}

		private static string OutputProtocol(RemoteSlaveDeviceModel device)
		{
			if (device.Protocol != ModbusProtocol.Ascii && device.Protocol != ModbusProtocol.Rtu)
			{
				throw new NotSupportedException($@"{device.Name} - {device.Protocol}");
			}
			switch (device.Protocol)
			{
				case ModbusProtocol.Rtu:
					return "R"; // R for "RTU"
				case ModbusProtocol.Ascii:
					return "A"; // A for "ASCII"
				default:
					throw new NotSupportedException($@"{device.Name} - {device.Protocol}");
			}
		}
	}
}
