/*
 * Carries the persisted state of a RemoteSlaveDeviceModel, including the snapshots of its
 * variables, so the device can be rebuilt by the model's snapshot constructor. It is filled by one
 * positional constructor whose argument order matches the call in
 * RemoteSlaveDeviceModel.CreateSnapshot. Every property is read-only except UseGroupRequests and
 * RegistersPerRequestCount, which have public setters. The variable snapshots are copied into an
 * array when the snapshot is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
	public sealed class RemoteSlaveDeviceSnapshot
	{
		public Guid UniqueId { get; }

		public string Name { get; }

		public string InterfaceName { get; }

		public uint Address { get; }

		public string Comment { get; }

		public int AttemptCount { get; }

		public ModbusProtocol Protocol { get; }

		public Guid StatusVariableUId { get; }

		public Guid PollVariableUId { get; }

		public bool IsElderRegForward { get; }

		public bool IsElderByteForward { get; }

		public bool UseGroupRequests { get; set; }

		public ushort RegistersPerRequestCount { get; set; }

		public int ResponseTimeout { get; }

		public RemoteVariableSnapshot[] VariableSnapshots { get; }

		public System.Net.IPAddress IpAddress { get; }

		public uint Port { get; }

		public InterfaceType InterfaceType { get; }

		public DeviceTemplateMetaDataSnapshot MetaData { get; }

		public string VariableNamesPrefix { get; }

		public string VariableNamesPostfix { get; }

		/// <summary>
		/// The parameters are positional: isElderRegForward comes before isElderByteForward, and
		/// ipAddress, port and interfaceType follow variableSnapshots. Swapping same-typed
		/// arguments would compile but store the wrong values.
		/// </summary>
		public RemoteSlaveDeviceSnapshot(Guid uniqueId, string name, string interfaceName, uint address, string comment, int attemptCount, ModbusProtocol protocol, Guid statusVariableUId, Guid pollVariableUId, bool isElderRegForward, bool isElderByteForward, int responseTimeout, bool useGroupRequests, ushort registersPerRequestCount, IEnumerable<RemoteVariableSnapshot> variableSnapshots, System.Net.IPAddress ipAddress, uint port, InterfaceType interfaceType, DeviceTemplateMetaDataSnapshot metaData, string variableNamesPrefix, string variableNamesPostfix)
        {
            this.UniqueId = uniqueId;
            this.Name = name;
            this.InterfaceName = interfaceName;
            this.Address = address;
            this.Comment = comment;
            this.AttemptCount = attemptCount;
            this.Protocol = protocol;
            this.StatusVariableUId = statusVariableUId;
            this.PollVariableUId = pollVariableUId;
            this.IsElderRegForward = isElderRegForward;
            this.IsElderByteForward = isElderByteForward;
            this.ResponseTimeout = responseTimeout;
            this.IpAddress = ipAddress;
            this.Port = port;
            this.InterfaceType = interfaceType;
            this.UseGroupRequests = useGroupRequests;
            this.RegistersPerRequestCount = registersPerRequestCount;
            // ToArray freezes the sequence here, so later changes to the source collection do not
            // reach the snapshot; a null sequence throws ArgumentNullException.
            this.VariableSnapshots = variableSnapshots.ToArray();
            this.MetaData = metaData;
            this.VariableNamesPrefix = variableNamesPrefix;
            this.VariableNamesPostfix = variableNamesPostfix;
        }
	}
}
