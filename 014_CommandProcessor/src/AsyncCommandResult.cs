using System.Threading.Tasks;

namespace CommandProcessor {
    /// <summary>
    /// A <see cref="CommandResult"/> that represents the result of an asynchronous command of <see cref="T:Task"/> returns.
    /// </summary>
    public sealed class AsyncCommandResult : CommandResult {
        /// <summary>
        /// Gets the underlying <see cref="Task"/> of current command.
        /// </summary>
        /// <value>The underlying <see cref="Task"/> of current command.</value>
        public Task Task { get; private set; }

        /// <summary>
        /// Initializes new instance of <see cref="AsyncCommandResult"/>.
        /// </summary>
        /// <param name="task">The underlying <see cref="Task"/> of current command.</param>
        public AsyncCommandResult(Task task) {
            // The task is stored as given and is neither started nor awaited here; a null task is
            // accepted, so readers of Task may see null.
            this.Task = task;
        }
    }
}
