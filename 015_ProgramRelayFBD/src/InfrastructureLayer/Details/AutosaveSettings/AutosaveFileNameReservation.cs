/*
 * Represents a claim on one autosave file name, optionally backed by a named system semaphore with
 * a single slot, so only one holder at a time owns that name among processes using the same
 * semaphore name. TryCreateWithSemaphore validates its input, opens the semaphore and polls it
 * without waiting. If the slot is taken it returns null. Otherwise the reservation holds the slot
 * until Dispose releases it. WithoutSemaphore gives index 0 and holds nothing, so disposing it
 * does nothing.
 */
using System;
using System.Threading;
using ApplicationAutosaveFileNameReservation = ProgramRelayFBD.ApplicationLayer.Settings.Autosave.IAutosaveFileNameReservation;

namespace ProgramRelayFBD.InfrastructureLayer.Details.AutosaveSettings
{
    internal sealed class AutosaveFileNameReservation : ApplicationAutosaveFileNameReservation, IDisposable
    {
        /// <summary>
        /// Null when no slot is held or after Dispose; clearing it is what makes repeated Dispose
        /// calls return early.
        /// </summary>
        private Semaphore _semaphore;

        public string FileName { get; }

        public int FileNameIndex { get; }

        private AutosaveFileNameReservation(string fileName, int fileNameIndex, Semaphore semaphore)
        {
            FileName = fileName
                       ?? throw new ArgumentNullException(nameof(fileName));
            FileNameIndex = fileNameIndex;
            _semaphore = semaphore;
        }

        public static AutosaveFileNameReservation WithoutSemaphore(string fileName)
        {
            return new AutosaveFileNameReservation(fileName,
                                                   0,
                                                   null);
        }

        public static AutosaveFileNameReservation TryCreateWithSemaphore(string fileName,
                                                                         int fileNameIndex,
                                                                         string semaphoreName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException(@"Value cannot be null or whitespace",
                                            nameof(fileName));
            }

            if (fileNameIndex < 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(fileNameIndex),
                    @"File name index must not be negative");
            }

            if (string.IsNullOrWhiteSpace(semaphoreName))
            {
                throw new ArgumentException(@"Value cannot be null or whitespace",
                                            nameof(semaphoreName));
            }

            // If a semaphore with this name already exists, the existing one is opened and its
            // current count applies, so a slot taken by another holder makes the wait below fail.
            var semaphore = new Semaphore(1,
                                          1,
                                          semaphoreName);

            if (TryAcquire(semaphore))
            {
                return new AutosaveFileNameReservation(fileName,
                                                       fileNameIndex,
                                                       semaphore);
            }

            // The failed attempt closes its handle so it leaves nothing open.
            semaphore.Dispose();
            return null;
        }

        public void Dispose()
        {
            var semaphore = _semaphore;
            if (semaphore == null)
            {
                return;
            }

            // Cleared before Release so a second Dispose cannot release past the maximum count of
            // 1, which would throw.
            _semaphore = null;

            try
            {
                semaphore.Release();
            }
            finally
            {
                // The handle is closed even when Release throws.
                semaphore.Dispose();
            }
        }

        private static bool TryAcquire(Semaphore semaphore)
        {
            // A zero timeout polls: it returns true at once if the slot is free and false if it is
            // taken, never blocking.
            return semaphore.WaitOne(0);
        }
    }
}
