/*
 * Runs an async callback on a fixed period until cancelled. Each Start call cancels the previous
 * loop and launches a new one with its own cancellation source. Unfinished loops sit in a
 * lock-guarded list, and a continuation on each loop removes it from the list and disposes its
 * source. Stopping cancels the current loop and can also await every tracked loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
  internal sealed class AutosaveTimer : IAutosaveTimer
  {
    private readonly object _synchronizationObject = new();
    /// <summary>
    /// Includes cancelled loops that are still finishing a callback.
    /// </summary>
    private readonly List<Task> _runningTasks = new();
    private CancellationTokenSource _cancellationTokenSource;

    /// <inheritdoc />
    public void Start(TimeSpan period, Func<Task> callback)
    {
      if (callback == null)
        throw new ArgumentNullException(nameof(callback));

      lock (_synchronizationObject)
      {
        _cancellationTokenSource?.Cancel();

        var cancellationTokenSource = new CancellationTokenSource();
        _cancellationTokenSource = cancellationTokenSource;

        var runningTask = RunAsync(period, callback, cancellationTokenSource);
        _runningTasks.Add(runningTask);

        // Disposes the captured source, not the field, since the field may already belong to a
        // newer loop.
        runningTask.ContinueWith(
          completedTask => OnRunCompleted(completedTask, cancellationTokenSource),
          CancellationToken.None,
          TaskContinuationOptions.ExecuteSynchronously,
          TaskScheduler.Default);
      }
    }

    /// <inheritdoc />
    public void StopScheduling()
    {
      lock (_synchronizationObject)
      {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = null;
      }
    }

    /// <inheritdoc />
    public async Task StopSchedulingAndWaitCurrentAsync()
    {
      Task[] runningTasks;
      lock (_synchronizationObject)
      {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = null;
        // The tasks are awaited outside the lock, because each completion handler needs that lock
        // to remove its task.
        runningTasks = _runningTasks.ToArray();
      }

      if (runningTasks.Length == 0)
        return;

      await Task.WhenAll(runningTasks).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public void Dispose()
    {
      StopScheduling();
    }

    private void OnRunCompleted(Task completedTask, CancellationTokenSource cancellationTokenSource)
    {
      lock (_synchronizationObject)
      {
        _runningTasks.Remove(completedTask);
        // The field is cleared only while it still names this loop's source, so later stops never
        // cancel a disposed source and a newer source is never dropped.
        if (ReferenceEquals(_cancellationTokenSource, cancellationTokenSource))
          _cancellationTokenSource = null;

        cancellationTokenSource.Dispose();
      }
    }

    private static async Task RunAsync(TimeSpan period, Func<Task> callback, CancellationTokenSource cancellationTokenSource)
    {
      using var timer = new PeriodicTimer(period);

      try
      {
        // Cancellation makes the wait throw OperationCanceledException, which is caught below. The
        // callback is awaited before the next wait, so runs never overlap.
        while (await timer.WaitForNextTickAsync(cancellationTokenSource.Token).ConfigureAwait(false))
        {
          try
          {
            await callback().ConfigureAwait(false);
          }
          catch
          {
            // Ignore exceptions from callback to keep timer alive.
          }
        }
      }
      catch (OperationCanceledException)
      {
        // Normal termination path.
      }
    }
  }
}
