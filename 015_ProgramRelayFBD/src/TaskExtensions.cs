using System;
using Jalmenex.General;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Provides extension methods for the <see cref="Task"/> and <see cref="Task{T}"/> classes.
	/// </summary>
	public static class TaskExtensions
	{
		/// <summary>
		/// Creates an awaitable wrapper of the specified generic task exposing the awaiter pattern and specifics for aggregated exceptions.
		/// </summary>
		public static AggregatedExceptionAwaiter<T> WithAggregatedExceptions<T>(this System.Threading.Tasks.Task<T> task)
		{
            // A null task is rejected here rather than when it is awaited.
            if (task == null) throw new ArgumentNullException("task");
            return new AggregatedExceptionAwaiter<T>(task);
		}

		/// <summary>
		/// Creates an awaitable wrapper of the specified task exposing the awaiter pattern and specifics for aggregated exceptions.
		/// </summary>
		public static AggregatedExceptionAwaiter WithAggregatedExceptions(this System.Threading.Tasks.Task task)
		{
			if (task == null) throw new ArgumentNullException("task");
            return new AggregatedExceptionAwaiter(task);
		}
	}
}
