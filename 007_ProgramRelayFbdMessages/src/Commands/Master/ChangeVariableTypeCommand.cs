/*
 * Command for changing a variable's type that carries the request values flat rather than in a
 * ModbusRequest: type, register (uint), register count (int), bit, function, plus the variable and
 * device Guids. Every value is stored without checks.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Master
{
	public sealed class ChangeVariableTypeCommand : Command
	{
		public VariableType Type { get; }
		public uint Register { get; }
		public int RegisterCount { get; }
		public uint Bit { get; }
		public ModbusFunction Function { get; }
		public Guid VariableGuid { get; }
		public Guid DeviceGuid { get; }

		public ChangeVariableTypeCommand(VariableType type, uint register, int registerCount, uint bit,
			ModbusFunction function, Guid variableGuid, Guid deviceGuid)
		{
			Type = type;
			Register = register;
			RegisterCount = registerCount;
			Bit = bit;
			Function = function;
			VariableGuid = variableGuid;
			DeviceGuid = deviceGuid;
		}
	}
}
