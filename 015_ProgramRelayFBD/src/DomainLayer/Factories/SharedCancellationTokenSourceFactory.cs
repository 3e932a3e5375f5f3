/*
 * Hands out a new CancellationTokenSource on each call and cancels the one issued before it, so
 * only the latest source stays uncancelled.
 */
using System.Threading;

namespace ProgramRelayFBD.DomainLayer.Factories
{
    sealed internal class SharedCancellationTokenSourceFactory
    {
        CancellationTokenSource _sharedSource;

        internal CancellationTokenSource CreateNewSource()
        {
            var newSource = new CancellationTokenSource();
            try
            {
                //Создать новый - сбросить старый
                var old = Interlocked.Exchange(ref _sharedSource, newSource);
                // The old source is null on the first call; if its holder already disposed it,
                // Cancel throws and the exception is ignored.
                old?.Cancel();
            }
            catch (System.ObjectDisposedException) { }

            return newSource;
        }
    }
}
