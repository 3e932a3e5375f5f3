using System;

namespace Jalmenex.ProgrammableRelay.Events
{
    /// <summary>
    /// Data of the TypeChanged event of a device variable.
    /// </summary>
    public sealed class VariableTypeChangedEventArgs : EventArgs
    {
    }
}
