/*
 * Runs an async callback after cancelling the previous task through the given cancellation source.
 * There are forms with and without a result, and a priority form.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface ITaskLauncher
    {
        Task<TResult> CancelPreviousTaskAndRunNext<TResult>(Func<Task<TResult>> callback, CancellationTokenSource cancellationSource);
        Task CancelPreviousTaskAndRunNext(Func<Task> callback, CancellationTokenSource cancellationSource);
        Task CancelPreviousAndRunPriorityTask(Func<Task> callback, CancellationTokenSource cancellationSource);
    }
}
