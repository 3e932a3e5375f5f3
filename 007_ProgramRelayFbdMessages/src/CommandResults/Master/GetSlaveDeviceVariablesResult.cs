/*
 * Returns a slave device's remote network variables as a sealed command result, keeping the given
 * array by reference without copying it.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    public sealed class GetSlaveDeviceVariablesResult : CommandResult
    {
        public GetSlaveDeviceVariablesResult(RemoteNetworkVariableData[] variables)
        {
            Variables = variables;
        }
        public RemoteNetworkVariableData[] Variables { get; }
    }
}
