using System;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// A value has changed from the old one; setting Canceled asks for the change to be undone.
    /// </summary>
    public sealed class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(object oldValue)
        {
            OldValue = oldValue;
        }

        public object OldValue { get; }

        public bool Canceled { get; set; }
    }
}
