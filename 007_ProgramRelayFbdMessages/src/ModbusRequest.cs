/*
 * Groups the Modbus settings of one variable: register, register count, bit, function and variable
 * type. The ChangeVariable commands carry it as a single value; the constructor validates nothing.
 */
namespace ProgramRelayFbd.Messages
{
	/// <summary>
	/// Данные для связи с конфигурируемым устройством
	/// </summary>
	public sealed class ModbusRequest
	{
		public uint Register { get; }
		public int RegisterCount { get; }
		public uint Bit { get; }
		public ModbusFunction Function { get; }
		public VariableType VariableType { get; }

		public ModbusRequest(uint register, int registerCount, uint bit, ModbusFunction function, VariableType variableType)
		{
			Register = register;
			RegisterCount = registerCount;
			Bit = bit;
			Function = function;
			VariableType = variableType;
		}
	}
}
