/*
 * Immutable record of one remote variable's state, produced by RemoteVariableModel.CreateSnapshot
 * and consumed by its snapshot constructor.
 */
using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
	public sealed class RemoteVariableSnapshot
	{
		public Guid UniqueId { get; }

		/// <summary>
		/// An empty OwnerDeviceUId means no device reference is announced when the snapshot is
		/// restored.
		/// </summary>
		public Guid OwnerDeviceUId { get; }

		public Rs485ReadFunction ReadFunction { get; }

		public Rs485WriteFunction WriteFunction { get; }

		public VariableType DataType { get; }

		public string Name { get; }

		public Guid VariableAsCommandUId { get; }

		public bool ByChanging { get; }

		public uint Register { get; }

		public int RegisterCount { get; }

		public int Period { get; }

		public Guid VariableId { get; }

		public uint Bit { get; }

		public string Comment { get; }

		/// <summary>
		/// The arguments are positional, and register comes before registerCount and bit before
		/// period; callers must keep this order.
		/// </summary>
		public RemoteVariableSnapshot(Guid uniqueId, Guid ownerDeviceUId, Rs485ReadFunction readFunction, Rs485WriteFunction writeFunction, VariableType dataType, string name, Guid variableAsCommandUId, bool byChanging, uint register, int registerCount, uint bit, int period, Guid variableId, string comment)
        {
            this.UniqueId = uniqueId;
            OwnerDeviceUId = ownerDeviceUId;
            this.ReadFunction = readFunction;
            this.WriteFunction = writeFunction;
            this.DataType = dataType;
            this.Name = name;
            this.VariableAsCommandUId = variableAsCommandUId;
            this.ByChanging = byChanging;
            this.RegisterCount = registerCount;
            this.Period = period;
            this.VariableId = variableId;
            this.Comment = comment;
            this.Bit = bit;
            this.Register = register;
        }
    }
}
