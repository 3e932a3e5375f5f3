using System.Drawing;

namespace ProgramRelayFBD
{
    internal static partial class NativeMethods
    {
        /// <summary>
        /// Фон схемы при моделировании, чтобы его было видно сразу.
        /// </summary>
        internal static readonly Color backgroundSimulator = Color.FromArgb(0xEE, 0xF4, 0xFF);

        /// <summary>
        /// Фон схемы при редактировании.
        /// </summary>
        internal static readonly Color backgroundDefault = Color.White;
    }
}
