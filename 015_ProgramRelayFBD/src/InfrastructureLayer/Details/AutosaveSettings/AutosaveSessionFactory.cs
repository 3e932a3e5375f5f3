/*
 * Creates an autosave session by pairing an identity key from the key factory with a file name
 * reservation from the reservation service, both for the same directory and project. The factory
 * keeps no reference to either, so the reservation's semaphore slot stays taken until the returned
 * session's reservation is disposed.
 */
using System;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

namespace ProgramRelayFBD.InfrastructureLayer.Details.AutosaveSettings
{
    public sealed class AutosaveSessionFactory : IAutosaveSessionFactory
    {
        private readonly IAutosaveFileNameReservationService _reservationService;
        private readonly IAutosaveSessionKeyFactory _keyFactory;

        public AutosaveSessionFactory(
            IAutosaveFileNameReservationService reservationService,
            IAutosaveSessionKeyFactory keyFactory)
        {
            _reservationService = reservationService
                                  ?? throw new ArgumentNullException(
                                      nameof(reservationService));

            _keyFactory = keyFactory
                          ?? throw new ArgumentNullException(nameof(keyFactory));
        }

        public AutosaveSession Create(
            string directory,
            AutosaveProjectInfo projectInfo)
        {
            // The directory is not checked here. The key factory runs first and throws on a blank
            // directory before any semaphore can be acquired.
            if (projectInfo == null)
            {
                throw new ArgumentNullException(nameof(projectInfo));
            }

            var key = _keyFactory.Create(directory, projectInfo);

            // This call may acquire a named semaphore slot, so it comes after the key, whose
            // validation can still throw.
            var reservation = _reservationService.Reserve(directory,
                                                          projectInfo);

            return new AutosaveSession(key,
                                       directory,
                                       reservation);
        }
    }
}
