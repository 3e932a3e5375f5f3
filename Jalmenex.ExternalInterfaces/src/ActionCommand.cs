using System;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Command that runs the given action.
    /// </summary>
    public sealed class ActionCommand : ICommand
    {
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
