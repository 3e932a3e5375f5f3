/*
 * Defines the configuration file name as a public compile-time constant.
 */
using System;

namespace Jalmenex.Updater {
    public static class Constants {
        /// <summary>
        /// Конфигурационный файл.
        /// </summary>
        public const String ConfigFileName = "config.cfg";
    }
}
