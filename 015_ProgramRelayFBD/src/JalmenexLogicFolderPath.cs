using System;
using System.IO;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Папки программы: двоичные файлы логики (построитель программы, контейнеры устройств),
    /// собранные файлы, прошивки и журналы. Все они лежат в папке данных текущего пользователя.
    /// </summary>
    public static class JalmenexLogicFolderPath
    {
        /// <summary>
        /// Корневая папка рабочих файлов программы.
        /// </summary>
        public static string JalmenexLogicPath => Brand.Current.UserApplicationDataPath;

        /// <summary>
        /// Папка двоичных файлов логики.
        /// </summary>
        public static string JalmenexLogicBinPath => Path.Combine(JalmenexLogicPath, "Bin");

        /// <summary>
        /// Папка, в которую разворачиваются ресурсы устройства: контейнеры, файл связей, построитель программы.
        /// </summary>
        public static string JalmenexLogicBinDevicePath => Path.Combine(JalmenexLogicBinPath, "Device");

        /// <summary>
        /// Папка ресурсов устройства, временно развернутых при смене целевой платформы.
        /// </summary>
        public static string JalmenexLogicBinTemporaryPath => Path.Combine(JalmenexLogicBinPath, "Temporary");

        /// <summary>
        /// Папка, в которую построитель пишет файл программы.
        /// </summary>
        public static string JalmenexLogicOutputPath => Path.Combine(JalmenexLogicPath, "Output");

        /// <summary>
        /// Папка прошивок устройства.
        /// </summary>
        public static string JalmenexLogicFirmwaresPath => Path.Combine(JalmenexLogicPath, "Firmwares");

        /// <summary>
        /// Папка журналов.
        /// </summary>
        public static string LogsPath => Path.Combine(JalmenexLogicPath, "Logs");

        /// <summary>
        /// Файл с идентификаторами уже показанных информационных сообщений.
        /// </summary>
        public static string BannersHistoryPath => Path.Combine(JalmenexLogicPath, "BannersHistory.txt");

        /// <summary>
        /// Папка модулей языка ST, которые загружаются через MEF: папка программы.
        /// </summary>
        public static string STModulePath => AppDomain.CurrentDomain.BaseDirectory;
    }
}
