/*
 * Contract that handles a variable change command and returns a ChangeValueCommandResult.
 */
using MasterModbus.Application.Variables;

namespace MasterModbus.Application;

public interface IChangeRegisterCommandProcessor
{
    ChangeValueCommandResult Handle(ChangeValueCommandWithVariableModel command);
}
