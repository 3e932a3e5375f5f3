/*
 * Internal value object describing a slave device as the master will poll it, including its list
 * of master requests. The constructor checks the numeric ranges and copies the requests. Equality
 * covers the connection and polling settings followed by each request in list order.
 * DeviceAddressParameterAddress and DeviceIpAddressParameterAddress are not part of equality, so
 * two devices that differ only in them compare equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using IPAddress = System.Net.IPAddress;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
	internal sealed class SlaveDevice : ValueObject<SlaveDevice>
	{
		private readonly List<MasterRequest> _requests; 
		public int Address { get; }
		public int ReceiveTimeout { get; }
		public int AttemptCount { get; }
		public int ByteOrder { get; }
		public string InterfaceName { get; }
		public InterfaceType InterfaceType { get; }

		public IPAddress IpAddress { get; }
		public uint Port { get; }
		public ModbusProtocol Protocol { get; }
		public int StatusVariableAddress { get; }
		public int PollVariableAddress { get; }

		public int DeviceAddressParameterAddress { get; }
		public int DeviceIpAddressParameterAddress { get; }

		public bool UseGroupRequests { get; }
		public int RegistersPerRequestCount { get; }

		public SlaveDevice(int address, string interfaceName, InterfaceType interfaceType, IPAddress ipAddress, uint port, ModbusProtocol protocol, int receiveTimeout, IEnumerable<MasterRequest> requests, int attemptCount, int byteOrder, int statusVariableAddress, int pollVariableAddress, int deviceAddressParameterAddress, int deviceIpAddressParameterAddress, bool useGroupRequests, int registersPerRequestCount)
		{
			// Accepted ranges: address at least 0, port at most 65535, timeout at least 0, and
			// both attemptCount and byteOrder from 0 to 3; for example, attemptCount 4 throws. The
			// status and poll addresses and the register count are not checked.
			if (address < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(address));
			}
			
			if (port > 65535)
			{
				throw new ArgumentOutOfRangeException(nameof(port));
			}

			if (receiveTimeout < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(receiveTimeout));
			}

			if (attemptCount < 0 || attemptCount > 3)
			{
				throw new ArgumentOutOfRangeException(nameof(attemptCount));
			}

			if (byteOrder < 0 || byteOrder > 3)
			{
				throw new ArgumentOutOfRangeException(nameof(byteOrder));
			}

			Address = address;
			InterfaceName = interfaceName;
			InterfaceType = interfaceType;
			IpAddress = ipAddress;
			Port = port;
			Protocol = protocol;
			ReceiveTimeout = receiveTimeout;
			// The requests are copied into a private list; a null sequence throws
			// ArgumentNullException.
			_requests = requests.ToList();
			AttemptCount = attemptCount;
			ByteOrder = byteOrder;
			StatusVariableAddress = statusVariableAddress;
			PollVariableAddress = pollVariableAddress;
			DeviceAddressParameterAddress = deviceAddressParameterAddress;
			DeviceIpAddressParameterAddress = deviceIpAddressParameterAddress;
			UseGroupRequests = useGroupRequests;
			RegistersPerRequestCount = registersPerRequestCount;
		}
		/// <summary>
		/// Returns the internal list as an enumerable.
		/// </summary>
		internal IEnumerable<MasterRequest> GetMasterRequests()
		{
			return _requests;
		}

		public override string ToString()
		{
			return $"{nameof(SlaveDevice)} [{nameof(Address)}={Address},{nameof(ReceiveTimeout)}={ReceiveTimeout}]";
		}

		protected override IEnumerable<object> GetEqualityAttributes()
		{
			yield return Address;
			yield return InterfaceName;
			yield return InterfaceType;
			yield return IpAddress;
			yield return Port;
			yield return Protocol;
			yield return ReceiveTimeout;
			yield return AttemptCount;
			yield return ByteOrder;
			yield return StatusVariableAddress;
			yield return PollVariableAddress;
			yield return UseGroupRequests;
			yield return RegistersPerRequestCount;

			// The requests are appended to the equality sequence in list order, after the scalar
			// settings.
			foreach (var masterRequest in _requests)
			{
				yield return masterRequest;
			}
		}
	}
}
