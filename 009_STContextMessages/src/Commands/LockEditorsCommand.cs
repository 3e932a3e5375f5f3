using CommandProcessor;

namespace STContext.Messages.Commands
{
    /// <summary>
    /// Puts all editors into read-only mode.
    /// </summary>
    public class LockEditorsCommand : Command
    {
        public LockEditorsCommand()
        {

        }
    }
}
