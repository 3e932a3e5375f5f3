/*
 * Contract that turns a variable change command into an int result.
 */
using MasterModbus.Application.Variables;

namespace MasterModbus.Application;

public interface IChangeRegisterCountCommandProcessor
{
    int Handle(ChangeValueCommandWithVariableModel command);
}
