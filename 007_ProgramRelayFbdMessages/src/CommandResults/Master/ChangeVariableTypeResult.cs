/*
 * Reports the outcome of changing a variable's type: the resulting VariableType together with the
 * ModbusFunction that goes with it, both stored unchanged.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    public sealed class ChangeVariableTypeResult : CommandResult
    {
        public ChangeVariableTypeResult(VariableType type, ModbusFunction function)
        {
            Type = type;
            Function = function;
        }
        public VariableType Type { get; }
        public ModbusFunction Function { get;}
    }
}
