using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Display of the devices of a family, on which the visualization shows its screens.
    /// </summary>
    [Serializable]
    public abstract class Display
    {
    }
}
