using System;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    /// Резервирует свободное имя файла для автосохранения в папке.
    /// </summary>
    public interface IAutosaveFileNameReservationService
    {
        /// <summary>
        /// Занимает свободное имя файла для проекта. Освобождается при вызове Dispose.
        /// </summary>
        /// <param name="directory">Папка для автосохранения.</param>
        /// <param name="projectInfo">Информация о проекте.</param>
        /// <returns>Занятое имя файла и его уникальный индекс.</returns>
        IAutosaveFileNameReservation Reserve(string directory, AutosaveProjectInfo projectInfo);
    }

    /// <summary>
    /// Результат занятия имени файла для автосохранения.
    /// </summary>
    public interface IAutosaveFileNameReservation : IDisposable
    {
        /// <summary>
        /// Имя файла без пути.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// Уникальный индекс файла в папке.
        /// </summary>
        int FileNameIndex { get; }
    }
}
