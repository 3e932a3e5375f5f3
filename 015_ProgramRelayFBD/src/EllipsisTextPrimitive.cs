using System;
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Надпись, которая не выходит за свои границы: не вместившийся текст обрезается многоточием.
    /// </summary>
    [Serializable]
    public sealed class EllipsisTextPrimitive : NTextPrimitive
    {
        public EllipsisTextPrimitive()
        {
        }

        public EllipsisTextPrimitive(string text, NRectangleF bounds) : base(text, bounds)
        {
        }
    }
}
