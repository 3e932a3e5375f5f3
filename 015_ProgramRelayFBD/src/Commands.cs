/*
 * Small command abstractions: generic command interfaces taking one or two arguments, a
 * one-argument implementation backed by a delegate, and an enum for left, right and center
 * alignment.
 */
using System;

namespace ProgramRelayFBD
{
    public interface ICommand<in T>
    {
        void Execute(T arg);
    }

    /// <summary>
    /// A command that takes two arguments.
    /// </summary>
    public interface ICommand<in T1, in T2>
    {
        void Execute(T1 arg1, T2 arg2);
    }

    /// <summary>
    /// Wraps an Action&lt;T&gt;, and Execute forwards its argument unchanged. The static Empty
    /// instance is kept separately for each closed type T, because static members of a generic
    /// class are per closed type.
    /// </summary>
    internal sealed class ActionCommand<T> : ICommand<T>
    {
        private Action<T> action;

        public ActionCommand(Action<T> action)
        {
            this.action = action;
        }

        /// <summary>
        /// Команда, которая ничего не делает.
        /// </summary>
        public static ActionCommand<T> Empty { get; } = new ActionCommand<T>(_ => { });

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
