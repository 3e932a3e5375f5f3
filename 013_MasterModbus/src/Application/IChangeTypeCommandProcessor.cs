/*
 * Contract that turns a variable change command into a VariableType value.
 */
using MasterModbus.Application.Variables;
using MasterModbus.Domain;

namespace MasterModbus.Application;

public interface IChangeTypeCommandProcessor
{
    VariableType Handle(ChangeValueCommandWithVariableModel command);
}
