/*
 * Remote variable description for a slave device: VariableData's Guid, name, type and comment,
 * plus a uint register and bit, a ModbusFunction, a register count, an int period, a ByChanging
 * flag and a Guid stored as VariableAsCommand.
 */
using System;

namespace ProgramRelayFbd.Messages
{
	public sealed class RemoteNetworkVariableData : VariableData
	{
		public uint Register { get; }
		public uint Bit { get; }
		public ModbusFunction Function { get; }
		public int Period { get; }
		public Guid VariableAsCommand { get; }
		public bool ByChanging { get; }
        public int RegisterCount { get; }

        /// <summary>
        /// variableAsCommand defaults to Guid.Empty and byChanging to false; the first four
        /// arguments go to the base, so the inherited IsEmpty depends on uniqueId.
        /// </summary>
        public RemoteNetworkVariableData(Guid uniqueId, string nameVariable, VariableType type,
            uint register, uint bit, string comment, ModbusFunction function,
            int period, int registerCount, Guid variableAsCommand = default, bool byChanging = false)
			: base(uniqueId, nameVariable, type, comment)
		{
			Register = register;
			Bit = bit;
			Function = function;
			Period = period;
            RegisterCount = registerCount;
            VariableAsCommand = variableAsCommand;
			ByChanging = byChanging;
		}
	}
}
