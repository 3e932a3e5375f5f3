namespace ProgramRelayFBD
{
    using System;

    /// <summary>
    /// Event data carrying a read-only value of type T set at construction.
    /// </summary>
    public class ActionEventArgs<T> : EventArgs
    {
        private T result;

        public T Value
        {
            get { return result; }
        }

        /// <summary>
        /// Set by a handler to refuse the action.
        /// </summary>
        public bool Canceled { get; set; }

        public ActionEventArgs(T result)
        {
            this.result = result;
        }
    }
}
