using System;
using System.IO;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;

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

        /// <summary>
        /// Папка дополнений этой версии программы в общих данных программы; у каждой версии
        /// (основной и дополнительный номер) своя папка.
        /// </summary>
        internal static string AddOnDirectoryFullPath =>
            Path.Combine(Brand.Current.CommonApplicationDataPath, $"{ApplicationVersion.Major}.{ApplicationVersion.Minor}", "AddOn");

        /// <summary>
        /// Раздел реестра с данными пользователя программы (язык, проверка обновлений).
        /// </summary>
        internal static string KeyUserData => $@"HKEY_CURRENT_USER\Software\{Application.CompanyName}\{Application.ProductName}";
    }
}
