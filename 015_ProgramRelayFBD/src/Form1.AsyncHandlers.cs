/*
 * Asynchronous handlers of the main form that coordinate background device discovery with other
 * work, and close document tabs one at a time. Discovery runs with its own cancellation source,
 * and stopping it cancels that source and then awaits the running task. The information dialog and
 * firmware rewrite call EndDiscoveringDevices first and BeginDiscoveringDevices(null) in a finally
 * block. Closing documents runs as an AsyncEnumerator iterator that activates each tab, awaits a
 * per-document pre-closing check, and stops at the first refusal.
 */
using System.Linq;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD
{
	public partial class Form1 : Nevron.UI.WinForm.Controls.NForm, ILibraryView, IFormView, IWindow, Jalmenex.ExternalInterfaces.IModifiedEventHandler, IScanDevice, IDockManagerContainer, IStatusBarOwner, IObjectPropertyView, IDeviceDescriptionContainer, ProgramRelayFBD.DomainLayer.Interfaces.IMacroContainer, ProgramRelayFBD.DomainLayer.Interfaces.IListMacroes, IUpdateUserProgramService, ISerializationView, ManagerHelloWindow.IManagerHelloWindow, System.IProgress<System.Tuple<int, object>>, Jalmenex.ExternalInterfaces.IDeviceDescriptor
	{
		private async System.Threading.Tasks.Task StopDiscoveringDevice()
		{
			try
			{
				// Cancel is requested only once, and the method still waits for the running
				// discovery to finish. An ObjectDisposedException, for example from a source
				// already disposed by DiscoveryDevices, is swallowed.
				if (!_discoveryDevicesCancellation.IsCancellationRequested)
				{
					_discoveryDevicesCancellation.Cancel();
				}

				await TaskExtensions.WithAggregatedExceptions(WaitForEndDiscoveringDevice());
			}
			catch (System.ObjectDisposedException)
			{
			}
		}

		private async void DiscoveryDevices(System.Action<Jalmenex.ProgrammableRelay.DeviceDescription> successCallback)
		{
			// The new source is swapped in atomically and the previous one is disposed, so each
			// discovery run has its own token.
			System.Threading.Interlocked.Exchange(ref _discoveryDevicesCancellation, new System.Threading.CancellationTokenSource()).Dispose();

			try
			{
				// The task is stored in _currentDeviceDiscoveryTask before it is awaited.
				await TaskExtensions.WithAggregatedExceptions(_currentDeviceDiscoveryTask = DiscoverDevicesAsync(this, _discoveryDevicesCancellation));

				if (successCallback != null)
				{
					// The callback receives the connectedDescription field, not a value returned
					// by the discovery task.
					successCallback(connectedDescription);
				}
			}
			catch (System.AggregateException exception)
			{
				// Handle rethrows if any flattened inner exception is not an
				// OperationCanceledException. Cancellation stays silent, and other failures
				// propagate out of this async void method.
				exception.Flatten().Handle(item => item is System.OperationCanceledException);
			}
		}

		private System.Collections.Generic.IEnumerator<int> PreClosingDocumentAsync(Wintellect.Threading.AsyncProgModel.AsyncEnumerator<bool> ae, System.Collections.Generic.IEnumerable<Nevron.UI.WinForm.Controls.NUIDocument> documents)
		{
			// Result starts as true, so an empty or fully skipped document list reports success.
			ae.Result = true;
			Nevron.UI.WinForm.Docking.NDocumentManager documentManager = dockManager.DocumentManager;

			// Tabs without an IViewPanel client or a main view are skipped. Ordering by
			// !IsModified puts modified documents first, because false sorts before true.
			var tabs = from document in documents
					   let panelView = document.Client as Jalmenex.ExternalInterfaces.IViewPanel
					   where panelView != null
					   let drawingView = panelView.GetMainView()
					   where drawingView != null
					   orderby !drawingView.Document.IsModified
					   select new { Tab = document, DrawingView = drawingView };

			foreach (var tab in tabs)
			{
				Jalmenex.General.Interfaces.IDocument closingDocument = tab.DrawingView.Document;
				bool isModified = closingDocument.IsModified;

				// For an unmodified tab, DocumentManager_ActiveDocumentChanged is detached while
				// the tab is activated, so the switch does not fire it. Modified tabs keep the
				// handler.
				if (!isModified)
				{
					documentManager.ActiveDocumentChanged -= new Nevron.UI.WinForm.Controls.DocumentEventHandler(DocumentManager_ActiveDocumentChanged);
				}

				if (documentManager.ActiveDocument != tab.Tab)
				{
					documentManager.ActiveDocument = tab.Tab;
				}

				if (!isModified)
				{
					documentManager.ActiveDocumentChanged += new Nevron.UI.WinForm.Controls.DocumentEventHandler(DocumentManager_ActiveDocumentChanged);
				}

				// The per-document check runs as a Task<bool>. Its continuation calls ae.End()
				// synchronously, which resumes this iterator after the yield.
				Jalmenex.ExternalInterfaces.AsyncEnumeratorExtensions.FromAsyncEnumerator<bool>(System.Threading.Tasks.Task<bool>.Factory, ae1 => PreClosingDocumentAsync(ae1, tab.DrawingView, true)).ContinueWith(t => ae.End()(t), System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously);

				yield return 1;

				ae.Result = ((System.Threading.Tasks.Task<bool>)ae.DequeueAsyncResult()).Result;

				// A false result stops the loop, leaves the remaining tabs open and reports false.
				if (!ae.Result)
				{
					yield break;
				}

				// SetCompilingCancellation(null) returns the previous compile source, and that
				// source is cancelled before the document closes.
				System.Threading.CancellationTokenSource compilingCancellation = _presenter.SetCompilingCancellation(null);

				if (compilingCancellation != null)
				{
					Jalmenex.General.TaskExtensions.TryCancel(compilingCancellation);
				}

				// DocumentClosing is detached around CloseActiveDocument, so this close does not
				// re-enter DocumentManager_DocumentClosing.
				dockManager.DocumentManager.DocumentClosing -= new Nevron.UI.WinForm.Controls.DocumentCancelEventHandler(DocumentManager_DocumentClosing);
				dockManager.DocumentManager.CloseActiveDocument();
				dockManager.DocumentManager.DocumentClosing += new Nevron.UI.WinForm.Controls.DocumentCancelEventHandler(DocumentManager_DocumentClosing);
				ProgramRelayFBD.DrawingDocument drawingDocument;

				// Only a DrawingDocument is removed from the scheme collection.
				if ((drawingDocument = closingDocument as ProgramRelayFBD.DrawingDocument) != null)
				{
					_presenter.RemoveDocumentFromSchemeCollection(drawingDocument);
				}
			}
		}

		private async void ShowInformation()
		{
			await EndDiscoveringDevices();

			Information information = new Information(new ProgramRelayFBD.Presenters.InformationPresenter(this));

			// The finally block disposes the dialog and restarts discovery even if ShowDialog
			// throws.
			try
			{
				information.ShowDialog(this);
			}
			finally
			{
				information.Dispose();
				BeginDiscoveringDevices(null);
			}
		}

		public async void InversePreviousMacroesAndGroups(System.Collections.Generic.IEnumerable<ProgramRelayFBD.Macroes.ElementMacro> macroes)
		{
			// The active view must be a DrawingView; otherwise the method throws before any macro
			// is opened.
			if (!(GetActiveView() is DrawingView))
			{
				throw new System.ArgumentNullException(string.Format(ProgramRelayFBD.Properties.Resources.ObjectMustBeDerived, "DrawingView"));
			}

			// Macros are opened in turn, each awaited before the next. An error is shown per macro
			// and the loop continues.
			foreach (ProgramRelayFBD.Macroes.ElementMacro macro in macroes)
			{
				try
				{
					await TaskExtensions.WithAggregatedExceptions(_presenter.ShowDocumentEditor(macro.UniqueIdMacro, message =>
					{
						MessageBoxEx.Show(this, message, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Error);
					}));
				}
				catch (System.Collections.Generic.KeyNotFoundException)
				{
					MessageBoxEx.Show(this, ProgramRelayFBD.Properties.Resources.String43, ProgramRelayFBD.Properties.Resources.String44, System.Windows.Forms.MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Error);
				}
				catch (System.AggregateException exception)
				{
					// Aggregated failures show the message of the innermost base exception, while
					// a KeyNotFoundException gets a fixed resource message.
					MessageBoxEx.Show(this, Jalmenex.General.ExtensionMethods.GetBaseInnerException(exception.Flatten()).Message, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Error);
				}
			}
		}

		private async void ResetDrawingSimulator(object sender, Nevron.UI.WinForm.Controls.CommandContextEventArgs e)
		{
			if (!e.Context.GetEnabled())
			{
				return;
			}

			DrawingView drawingView = GetActiveView() as DrawingView;

			if (drawingView == null)
			{
				return;
			}

			// The timer is stopped before the reset is awaited and is not restarted here. The time
			// panel then shows CurrentTime after the reset.
			SimulatorService simulatorService = drawingView.GetSimulatorService();
			simulatorService.StopTimer();

			try
			{
				await TaskExtensions.WithAggregatedExceptions(drawingView.ResetSimulator(this));
				System.TimeSpan currentTime = simulatorService.CurrentTime;
				UpdatePanelTimeSimulator(currentTime);
			}
			catch (System.AggregateException exception)
			{
				MessageBoxEx.Show(this, exception.Flatten().ToString(), Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation);
			}
		}

		private async void RewriteFirmware(object sender, Nevron.UI.WinForm.Controls.CommandContextEventArgs e)
		{
			if (!e.Context.GetEnabled())
			{
				return;
			}

			// The inner catch shows any failure as a message box, and the outer finally restarts
			// discovery whether the write succeeded, failed or returned false.
			try
			{
				try
				{
					await EndDiscoveringDevices();

					// The success message is shown only when WriteFirmwareToDevice returns true.
					if (await WriteFirmwareToDevice())
					{
						MessageBoxEx.Show(this, ProgramRelayFBD.Properties.Resources.String461, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Information);
					}
				}
				catch (System.Exception exception)
				{
					MessageBoxEx.Show(this, exception.GetBaseException().Message, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation);
				}
			}
			finally
			{
				BeginDiscoveringDevices(null);
			}
		}
	}
}
