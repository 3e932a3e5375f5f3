/*
 * Carries no data; only its type tells it apart from other commands.
 */
using CommandProcessor;
using System.Resources;

namespace STContext.Messages.Commands
{
    public class SwitchToSimulationModeCommand : Command
    {
        public SwitchToSimulationModeCommand()
        { }
    }
}
