/*
 * Command that carries no fields or arguments; only its type identifies it.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Cloud
{
    public class GetNetworkVariablesCommand : Command
    {
        public GetNetworkVariablesCommand()
        {
        }
    }
}
