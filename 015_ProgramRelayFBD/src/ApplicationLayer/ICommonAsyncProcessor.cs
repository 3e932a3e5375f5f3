/*
 * Asynchronous command handlers. One streams its results as an async enumerable, and the others
 * return a Task with or without a result. Each takes an optional cancellation token that defaults
 * to none.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface ICommandAsyncEnumeratorProcessor<in TCommand, out TResult>
    {
        IAsyncEnumerable<TResult> Handle(TCommand command, CancellationToken token = default);
    }

    public interface ICommandAsyncProcessor<in TCommand>
    {
        Task Handle(TCommand command, CancellationToken token = default);
    }

    public interface ICommandAsyncProcessor<in TCommand, TResult>
    {
        Task<TResult> Handle(TCommand command, CancellationToken token = default);
    }
}
