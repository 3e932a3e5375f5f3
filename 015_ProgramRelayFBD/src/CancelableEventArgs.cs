/*
 * Event arguments that carry a proposed new value and let a handler veto it by setting Cancel or
 * mark it as handled. One class holds the value as object and the other holds it as T.
 */
using System;

namespace ProgramRelayFBD
{
    public class CancelableEventArgs : EventArgs
    {
        private bool _cancel;
        private readonly object _value;

        public bool Handled { get; set; }

        public object NewValue
        {
            get { return _value; }
        }

        public bool Cancel
        {
            get
            {
                return _cancel;
            }
            set
            {
                _cancel = value;
            }
        }

        /// <summary>
        /// The value is fixed at construction, while Cancel and Handled start false and are left
        /// for handlers to set.
        /// </summary>
        public CancelableEventArgs(object newValue)
        {
            _value = newValue;
        }
    }

    /// <summary>
    /// A generic twin of the class above with the same members, except that NewValue is typed, so
    /// handlers need no cast.
    /// </summary>
    public class CancelableEventArgs<T> : EventArgs
    {
        private bool _cancel;
        private readonly T _value;

        public bool Handled { get; set; }

        public T NewValue
        {
            get { return _value; }
        }

        public bool Cancel
        {
            get
            {
                return _cancel;
            }
            set
            {
                _cancel = value;
            }
        }

        public CancelableEventArgs(T newValue)
        {
            _value = newValue;
        }
    }
}
