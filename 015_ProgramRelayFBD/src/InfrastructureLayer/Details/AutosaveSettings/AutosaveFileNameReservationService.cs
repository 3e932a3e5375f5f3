/*
 * Chooses an autosave file name for a project and reserves it across running instances. A project
 * without a file path gets the index 0 name with no reservation. Otherwise a hash of the
 * normalized directory and autosave name keys a series of semaphore names, one per index from 0 to
 * 30. The first index whose semaphore is free wins, so a second instance saving the same project
 * to the same directory gets index 1. When all 31 are held, Reserve throws.
 */
using System;
using System.Text;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details.AutosaveSettings
{
    public sealed class AutosaveFileNameReservationService : IAutosaveFileNameReservationService
    {
        /// <summary>
        /// Inclusive bound, giving 31 candidate indexes: 0 through 30.
        /// </summary>
        private const int MaxFileNameIndex = 30;
        private const string ReservationNamespace = @"AutosaveSemaphore";

        private readonly IAutosaveBackupFileNameService _fileNameService;

        public AutosaveFileNameReservationService(
            IAutosaveBackupFileNameService fileNameService)
        {
            _fileNameService = fileNameService
                               ?? throw new ArgumentNullException(
                                   nameof(fileNameService));
        }

        public IAutosaveFileNameReservation Reserve(
            string directory,
            AutosaveProjectInfo projectInfo)
        {
            if (string.IsNullOrWhiteSpace(directory))
            {
                throw new ArgumentException(
                    @"Value cannot be null or whitespace",
                    nameof(directory));
            }

            if (projectInfo == null)
            {
                throw new ArgumentNullException(nameof(projectInfo));
            }

            // The directory is validated above even though this branch does not use it.
            if (!projectInfo.HasFilePath)
            {
                var fileName = _fileNameService.CreateFileName(projectInfo, 0);
                return AutosaveFileNameReservation.WithoutSemaphore(fileName);
            }

            var reservationKeyHash = CreateReservationKeyHash(directory,
                                                              projectInfo.AutosaveName);

            // The order sets the result: if indexes 0 and 1 are held elsewhere, the loop returns
            // the reservation for index 2.
            for (var index = 0; index <= MaxFileNameIndex; index++)
            {
                var fileName = _fileNameService.CreateFileName(projectInfo,
                                                               index);

                var semaphoreName = CreateReservationName(reservationKeyHash,
                                                          index);

                var reservation = AutosaveFileNameReservation
                    .TryCreateWithSemaphore(fileName,
                                            index,
                                            semaphoreName);

                if (reservation != null)
                {
                    return reservation;
                }
            }

            throw new InvalidOperationException(
                $@"Autosave file name reservation is exhausted for '{projectInfo.AutosaveName}' in '{directory}'");
        }

        private static string CreateReservationKeyHash(
            string directory,
            string autosaveName)
        {
            // Trimming and upper-casing make " c:\Saves " and "C:\SAVES" produce the same key. The
            // pipe keeps the directory and name parts apart in the hashed text.
            var normalizedDirectory = directory
                                          .Trim()
                                          .ToUpperInvariant();

            var normalizedName = autosaveName
                                     .Trim()
                                     .ToUpperInvariant();

            return CreateHash(normalizedDirectory + "|" + normalizedName);
        }

        private static string CreateReservationName(
            string reservationKeyHash,
            int fileNameIndex)
        {
            var brandHash = CreateBrandKeyHash();

            // The "Local\" prefix places the semaphore in the current session's kernel object
            // namespace. The name joins the title hash, the fixed namespace, the key hash and the
            // index, so each index gets its own slot.
            return $@"Local\{brandHash}.{ReservationNamespace}.{reservationKeyHash}.{fileNameIndex}";
        }

        private static string CreateBrandKeyHash()
        {
            // This hash is recomputed for every index but depends only on the app title, so
            // applications with different titles never share semaphore names.
            return CreateHash(Brand.Current.AppTitle);
        }

        private static string CreateHash(string source)
        {
            var bytes = Encoding.UTF8.GetBytes(source);
            using var sha256 = System.Security.Cryptography.SHA256.Create();
            var hashBytes = sha256.ComputeHash(bytes);

            // BitConverter writes uppercase hex pairs joined by dashes. With the dashes removed,
            // the 32 SHA-256 bytes become a 64-character string.
            return BitConverter.ToString(hashBytes).Replace("-", string.Empty);
        }
    }
}
