/*
 * Turns a master-mode configuration into text records. The device records come first: one hex
 * record per slave slot, up to the mode's maximum, with empty strings for unused slots. Then come
 * the request records, grouped by each device's position in the list. A request can yield up to
 * three records: periodic, triggered by a control variable, or on change. The sequences are lazy,
 * so range and type exceptions only surface when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalmenex.General;
using Jalmenex.ProgrammableRelay;

using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
	internal sealed class MasterModbusPacker
	{
		internal const string EmptySlaveDevice = "";
		internal const int MaxControlVariableAddress = 65535;

		internal static IEnumerable<string> PackMasterMode(DeviceMasterMode masterMode)
		{
			var slaveDevices = masterMode.GetSlaveDevices().ToList();
			// ElementAtOrDefault returns null past the end of the list, so the device part always
			// has exactly MaxSlaveDeviceCount entries.
			var devices = Enumerable.Range(0, masterMode.MaxSlaveDeviceCount)
				.Select(item => slaveDevices.ElementAtOrDefault(item))
				.Select(item => item == null ? EmptySlaveDevice : PackSlaveDevice(item));
			// The device number handed to each request is the device's index in the list, which
			// matches its slot position in the device records.
			var requests =
				Enumerable.Range(0, slaveDevices.Count)
					.SelectMany(
						deviceNumber =>
							slaveDevices[deviceNumber].GetMasterRequests()
								.SelectMany(request => PackMasterRequest(request, deviceNumber)));
			return devices.Concat(requests);
		}

		internal static string PackSlaveDevice(SlaveDevice slaveDevice)
		{
			if (slaveDevice.Address > 255)
			{
				throw new ArgumentOutOfRangeException(nameof(slaveDevice.Address));
			}
			if (slaveDevice.ReceiveTimeout > 10000)
			{
				throw new ArgumentOutOfRangeException(nameof(slaveDevice.ReceiveTimeout));
			}
			// The timeout is divided by ten and rounded half up, e.g. 1234 gives 123.9, which
			// truncates to 123 and prints as "07B". The upper limit of 10000 gives 1000, "3E8", so
			// three hex digits are enough.
			return
				$"{slaveDevice.Address:X2}" +
				$"{(int)((slaveDevice.ReceiveTimeout) / 10d + 0.5):X3}" +
				$"R{slaveDevice.AttemptCount:X1}" +
				"I2" +
				$"{slaveDevice.ByteOrder}";
		}

		private static IEnumerable<string> PackMasterRequest(MasterRequest request, int deviceNumber)
		{
			if (deviceNumber < 0 || deviceNumber > 31)
			{
				throw new ArgumentOutOfRangeException(nameof(deviceNumber));
			}

			// A bit is addressed as register times 16 plus the bit index, e.g. register 3, bit 5
			// gives 53, which prints as "0035".
			var registerNumber = request.VariableType == VariableType.Bit ? (request.RegisterNumber * 16) + request.BitNumber : request.RegisterNumber;
			var registerOrBitCount = GetRegirsterOrBitCount(request.VariableType);
			var modbusFunction = request.ModbusFunction;
			// Each enabled trigger yields its own record with the same layout. Only the third
			// field and the two-character suffix differ.
			if (request.Period.Enabled)
			{
				yield return
					$"{deviceNumber:X2}" +
					$"{request.VariableAddress:X4}" +
					$"{request.Period.Value:X4}" +
					$"{registerNumber:X4}" +
					$"{modbusFunction:X1}" +
					$"{registerOrBitCount:X2}" +
					"P_";
			}
			// A negative control-variable address means no control trigger.
			if (request.ControlVariableAddress >= 0)
			{
				if (request.ControlVariableAddress > MaxControlVariableAddress)
				{
					throw new ArgumentOutOfRangeException(nameof(request.ControlVariableAddress));
				}
				yield return
					$"{deviceNumber:X2}" +
					$"{request.VariableAddress:X4}" +
					$"{request.ControlVariableAddress:X4}" +
					$"{registerNumber:X4}" +
					$"{modbusFunction:X1}" +
					$"{registerOrBitCount:X2}" +
					"C_";
			}
			if (request.ByChanging)
			{
				yield return
					$"{deviceNumber:X2}" +
					$"{request.VariableAddress:X4}" +
					"0000" +
					$"{registerNumber:X4}" +
					$"{modbusFunction:X1}" +
					$"{registerOrBitCount:X2}" +
					"G_";
			}
		}

		/// <summary>
		/// Float and Float4 take two registers; Bit and U16 take one. Any other type throws.
		/// </summary>
		private static int GetRegirsterOrBitCount(VariableType variableType)
		{
			switch (variableType)
			{
				case VariableType.Bit:
					return 1;
				case VariableType.Float:
					return 2;
				case VariableType.Float4:
					return 2;
				case VariableType.U16:
					return 1;
				default:
					throw new NotSupportedException();
			}
		}
	}
}
