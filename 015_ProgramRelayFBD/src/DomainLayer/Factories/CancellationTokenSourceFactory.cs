/*
 * Cancels the previous token source, if there is one, and returns a new one, so each call
 * supersedes the last operation.
 */
using System;
using System.Threading;

namespace ProgramRelayFBD.DomainLayer.Factories
{
    sealed class CancellationTokenSourceFactory
    {
        internal CancellationTokenSource CreateWithCancelPrevious(CancellationTokenSource previous)
        {
            try
            {
                // A null source is skipped, and an already disposed one throws, which is caught
                // and ignored.
                previous?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
            return new CancellationTokenSource();
        }
    }
}
