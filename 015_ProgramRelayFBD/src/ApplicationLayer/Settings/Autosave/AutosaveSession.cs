using System;
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    ///     <para>Сессия автосохранения.</para>
    /// </summary>
    public sealed class AutosaveSession : IDisposable
    {
        /// <summary>
        ///     <para>Получить ключ сессии автосохранения.</para>
        /// </summary>
        public AutosaveSessionKey Key { get; }

        /// <summary>
        ///     <para>Получить путь к папке для хранения резервных копий.</para>
        /// </summary>
        public string Directory { get; }

        /// <summary>
        ///     <para>Получить имя файла для автосохранения.</para>
        /// </summary>
        public string FileName { get; }

        /// <summary>
        ///     <para>Путь к файлу автосохранения.</para>
        /// </summary>
        public string FilePath => Path.Combine(Directory, FileName);

        /// <summary>
        /// The reservation holds the file name until Dispose. It is cleared afterwards, so a second
        /// Dispose does nothing.
        /// </summary>
        private IAutosaveFileNameReservation _reservation;

        /// <summary>
        ///     <para>Создать <see cref="AutosaveSession"/>.</para>
        /// </summary>
        /// <param name="key">
        ///     <para>Ключ сессии автосохранения.</para>
        /// </param>
        /// <param name="directory">
        ///     <para>Папка для хранения резервных копий.</para>
        ///     <para>Не может быть равным null, пустым или состоящим из пробелов.</para>
        /// </param>
        /// <param name="reservation">
        ///     <para>Резервация имени файла автосохранения.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="key"/> равен null.</para>
        ///     <para><paramref name="reservation"/> равен null.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     <para><paramref name="directory"/> равен null, пуст или состоит из пробелов.</para>
        /// </exception>
        public AutosaveSession(
            AutosaveSessionKey key,
            string directory,
            IAutosaveFileNameReservation reservation)
        {
            Key = key ?? throw new ArgumentNullException(nameof(key));

            if (string.IsNullOrWhiteSpace(directory))
                throw new ArgumentException("Value cannot be null or whitespace", nameof(directory));

            Directory = directory;
            _reservation = reservation ?? throw new ArgumentNullException(nameof(reservation));
            // FileName is copied once here and stays readable after Dispose.
            FileName = reservation.FileName;
        }

        /// <summary>
        ///     <para>Высвободить ресурсы, используемые данным <see cref="AutosaveSession"/>.</para>
        /// </summary>
        public void Dispose()
        {
            // After Dispose, the reservation is released but FilePath still returns the same path.
            _reservation?.Dispose();
            _reservation = null;
        }
    }
}
