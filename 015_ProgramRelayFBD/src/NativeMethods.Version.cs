using System;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    internal static partial class NativeMethods
    {
        /// <summary>
        /// Версия программы: версия её сборки.
        /// </summary>
        internal static Version ApplicationVersion => typeof(NativeMethods).Assembly.GetName().Version;

        /// <summary>
        /// Версия продукта из сведений о сборке программы.
        /// </summary>
        internal static string ApplicationProductVersion => Application.ProductVersion;
    }
}
