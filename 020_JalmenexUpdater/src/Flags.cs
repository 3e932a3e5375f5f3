using System;

namespace Jalmenex.Updater {
    [Flags]
    public enum Flags {
        None = 0,
        /// <summary>
        /// Запустить файл после завершения обновлений.
        /// </summary>
        PostExecutable = 1,
        /// <summary>
        /// Удаляет файл. При этом файл из сервера не загружается.
        /// </summary>
        Delete = 2,
        /// <summary>
        /// Прерывает обновление, если один из файлов был обновлён.
        /// Параметры данного файла выполняются последним при
        /// использовании данного флага.
        /// </summary>
        BreakIfUpdated = 4
    }
}
