using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A graphics display: built into the device or taken by a module in a slot.
    /// </summary>
    [Serializable]
    public class GraphicsDisplay : Display
    {
        public enum GraphicsType
        {
            Embedded,
            Slot
        }

        public GraphicsType GraphicsDisplayType { get; set; }
    }
}
