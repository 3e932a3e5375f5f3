using System;
using System.Net;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
	/// <summary>
	/// Holds every setting of one Modbus slave device, including its serial or network link and how
	/// register and byte order are read.
	/// </summary>
	public sealed class SlaveDeviceData
	{
		public Guid UniqueId { get; }
		public string Name { get; }
		public InterfaceType InterfaceType { get; }
		public ModbusProtocol Protocol { get; }
		public int Address { get; }
		public string InterfaceName { get; }
		public int AttemptCount { get; }
		public int ResponseTimeout { get; }
		public IPAddress IpAddress { get; }
		public uint Port { get; }
		public string Comment { get; }
		public Guid StatusVariableUId { get; }
		public Guid PollVariableUId { get; }
		public bool IsElderRegisterForward { get; }
		public bool IsElderByteForward { get; }
		public bool UseGroupRequests { get; }
		public ushort RegistersPerRequestCount { get; }
		/// <summary>
		/// The array is held by reference as passed; changes the caller makes to it are seen here.
		/// </summary>
		public Guid[] Variables { get; }
		public SlaveDeviceMetaData MetaData { get; }
		public string VariableNamesPrefix { get; }
		public string VariableNamesPostfix { get; }

		/// <summary>
		/// The deviceUniqueId argument becomes UniqueId; none of the arguments are checked, so null
		/// names, address or metadata pass through unchanged.
		/// </summary>
		public SlaveDeviceData(Guid deviceUniqueId, string name, InterfaceType interfaceType,
			ModbusProtocol protocol, int address, string interfaceName, int attemptCount, int responseTimeout,
			IPAddress ipAddress, uint port, string comment, Guid statusVariableUId, Guid pollVariableUId,
			bool isElderRegisterForward, bool isElderByteForward, bool useGroupRequests,
			ushort registersPerRequestCount, Guid[] variables, SlaveDeviceMetaData metaData,
			string variableNamesPrefix, string variableNamesPostfix)
		{
			UniqueId = deviceUniqueId;
			Name = name;
			InterfaceType = interfaceType;
			Protocol = protocol;
			Address = address;
			InterfaceName = interfaceName;
			AttemptCount = attemptCount;
			ResponseTimeout = responseTimeout;
			IpAddress = ipAddress;
			Port = port;
			Comment = comment;
			StatusVariableUId = statusVariableUId;
			PollVariableUId = pollVariableUId;
			IsElderRegisterForward = isElderRegisterForward;
			IsElderByteForward = isElderByteForward;
			UseGroupRequests = useGroupRequests;
			RegistersPerRequestCount = registersPerRequestCount;
			Variables = variables;
			MetaData = metaData;
			VariableNamesPrefix = variableNamesPrefix;
			VariableNamesPostfix = variableNamesPostfix;
		}
	}
}
