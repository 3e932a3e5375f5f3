/*
 * Shows the start-online-debugging dialog modally and runs the start command from its Load
 * handler, racing it against the cancellation token. Success sets DialogResult.Yes and returns the
 * command's result. A fault, a cancellation or a token trigger is captured and rethrown after the
 * dialog closes, keeping its original stack trace.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineDebugging;

namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineDebugging;

internal sealed class ShowStartOnlineDebugView : IShowStartOnlineDebugView
{
	public async Task<AllowedOnlineDebugMode> ShowDialog(StartOnlineDebugCommand startOnlineDebugCommand, IWin32Window owner, StartOnlineDebugPresenter startOnlineDebugPresenter, CancellationToken token)
	{
		AllowedOnlineDebugMode result = null;
		ExceptionDispatchInfo exceptionDispatchInfo = null;
		try
		{
			using StartOnlineDebugForm form = new StartOnlineDebugForm(startOnlineDebugPresenter);
			form.Load += async delegate
			{
				form.StartMarquee();
				try
				{
					Task<AllowedOnlineDebugMode> cancelOrExecuteTask = startOnlineDebugCommand.Execute(token);
					TaskCompletionSource<bool> cancellationTask = new TaskCompletionSource<bool>();
					// The registration is disposed when this block ends, so a later cancellation
					// no longer touches the completion source.
					using (token.Register(() =>
					{
						cancellationTask.TrySetCanceled();
					}))
					{
						await TaskExtensions.WithAggregatedExceptions(Task.WhenAny(cancellationTask.Task, cancelOrExecuteTask));
						// Token cancellation is checked first, so it wins even if the command
						// finished at the same moment.
						if (cancellationTask.Task.IsCanceled)
						{
							exceptionDispatchInfo = ExceptionDispatchInfo.Capture(new OperationCanceledException());
							return;
						}
						else if (cancelOrExecuteTask.IsFaulted)
						{
							exceptionDispatchInfo = ExceptionDispatchInfo.Capture(cancelOrExecuteTask.Exception.Flatten().GetBaseException());
							form.Close();
							return;
						}
						else if (cancelOrExecuteTask.IsCanceled)
						{
							exceptionDispatchInfo = ExceptionDispatchInfo.Capture(new OperationCanceledException());
							form.Close();
							return;
						}
					}
					form.DialogResult = DialogResult.Yes;
					form.Close();
					// Read after Close but within the same UI-thread continuation, so it is set
					// before ShowDialog returns.
					result = cancelOrExecuteTask.Result;
				}
				catch (AggregateException ex)
				{
					exceptionDispatchInfo = ExceptionDispatchInfo.Capture(ex.Flatten().GetBaseException());
				}
			};
			if (form.ShowDialog(owner) != DialogResult.Yes)
			{
				// If the dialog closed without Yes and nothing was captured, no exception is
				// thrown and the null result is returned.
				exceptionDispatchInfo?.Throw();
			}
		}
		catch (TargetInvocationException ex)
		{
			// Rethrows the innermost exception of a TargetInvocationException instead of the
			// wrapper.
			throw ex.GetBaseException();
		}
		return await Task.FromResult(result);
	}
}
