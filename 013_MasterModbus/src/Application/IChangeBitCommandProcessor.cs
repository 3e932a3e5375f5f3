/*
 * Contract that turns a variable change command into an unsigned integer result.
 */
using MasterModbus.Application.Variables;

namespace MasterModbus.Application;

public interface IChangeBitCommandProcessor
{
    uint Handle(ChangeValueCommandWithVariableModel command);
}
