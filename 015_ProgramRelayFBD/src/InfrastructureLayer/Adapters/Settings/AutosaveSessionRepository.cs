/*
 * Keeps at most one autosave session, guarded by a lock. A different session passed to Store, or a
 * call to Clear, disposes the one held before. Load returns the held instance itself.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    public sealed class AutosaveSessionRepository : IAutosaveSessionRepository
    {
        private readonly object _sessionLock = new();
        private AutosaveSession? _currentSession;

        public void Store(AutosaveSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            lock (_sessionLock)
            {
                // Storing the instance already held returns early, so the live session is not
                // disposed and then kept.
                if (ReferenceEquals(_currentSession, session))
                    return;

                _currentSession?.Dispose();
                _currentSession = session;
            }
        }

        public AutosaveSession? Load()
        {
            lock (_sessionLock)
                return _currentSession;
        }

        public void Clear()
        {
            lock (_sessionLock)
            {
                _currentSession?.Dispose();
                _currentSession = null;
            }
        }
    }
}
