/*
 * Starts a callback after a timeout, or just awaits a delay and returns a bool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
	public interface ITaskManager
	{
		Task StartTaskWithDelay(Func<CancellationToken, Task> callback, int timeout, CancellationToken cancellationToken);
		Task<bool> StartTaskWithDelayAsync(int timeout, CancellationTokenSource cancellationSource);
	}
}
