using System;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Command that runs the given asynchronous action.
    /// </summary>
    public sealed class AsyncActionCommand : IAsyncCommand
    {
        /// <summary>
        /// Command that does nothing and is done at once.
        /// </summary>
        public static readonly AsyncActionCommand Empty = new AsyncActionCommand(_ => Task.FromResult(true));

        private readonly Func<CancellationToken, Task> _action;

        public AsyncActionCommand(Func<CancellationToken, Task> action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public Task ExecuteAsync(CancellationToken token)
        {
            return _action(token);
        }
    }
}
