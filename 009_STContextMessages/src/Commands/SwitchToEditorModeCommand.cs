/*
 * Carries no data; only its type tells it apart from other commands.
 */
using CommandProcessor;

namespace STContext.Messages.Commands
{
    public class SwitchToEditorModeCommand : Command
    {
        public SwitchToEditorModeCommand()
        {
        }
    }
}
