using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// A command that takes one argument of type T.
    /// </summary>
    public interface ICommand<in T>
    {
        void Execute(T arg);
    }

    /// <summary>
    /// Wraps a delegate as a command; Execute simply calls it with the argument.
    /// </summary>
    internal sealed class ActionCommand<T> : ICommand<T>
    {
        private Action<T> action;

        public ActionCommand(Action<T> action)
        {
            this.action = action;
        }

        #region ICommand<T> Members

        public void Execute(T arg)
        {
            action(arg);
        }
        #endregion
    }

    public enum AlignmentValue
    {
        Left,
        Right,
        Center
    }
}
