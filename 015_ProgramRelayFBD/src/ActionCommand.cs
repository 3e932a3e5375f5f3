using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Wraps a delegate as a command; Execute simply calls it.
    /// </summary>
    internal sealed class ActionCommand : ICommand
    {
        /// <summary>
        /// A command that does nothing.
        /// </summary>
        public static readonly ActionCommand Empty = new ActionCommand(() => { });

        private readonly Action _action;

        public ActionCommand(Action action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public void Execute()
        {
            _action();
        }
    }
}
