/*
 * Contract that turns a variable change command into a ModbusFunction value.
 */
using MasterModbus.Application.Variables;
using MasterModbus.Domain;

namespace MasterModbus.Application;

public interface IChangeModbusFunctionCommandProcessor
{
    ModbusFunction Handle(ChangeValueCommandWithVariableModel command);
}
