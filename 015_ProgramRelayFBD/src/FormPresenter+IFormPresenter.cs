/*
 * Presenter code for a diagram editor form. It passes node insertions on to drawing documents,
 * builds the default watch-grid columns and project property pages, and scrolls the UI to a
 * diagram node. It also runs simulation steps, compiler passes and the switch into online
 * debugging. Compilation, delayed program updates and enabling online debugging all go through
 * `_compilationTaskLauncher`, which is handed a new `CancellationTokenSource` for each launch. The
 * `_isExecutingSimulatorStep` flag is held true only while one simulation step is being awaited.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.Presenters;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.Helpers;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD {
    public sealed partial class FormPresenter {
        /// <summary>
        /// Only a child inserted into an `NLayer` whose root node is a `DrawingDocument` is
        /// handled; every other insertion is ignored.
        /// </summary>
        async void View_NDrawingViewNodeInserted(object sender, NChildNodeEventArgs e) {
            var diagram = (e.Node as NLayer)?.RootNode as DrawingDocument;

            if (diagram != null) {
                await diagram.HandleNodeInsertedEvent(e.Child, _deserializedElementService).WithAggregatedExceptions();
            }
        }

        /// <summary>
        /// The columns are produced lazily in this order: variable descriptor, value, variable
        /// type. Each `DataPropertyName` binds the column to the property of that name on the
        /// grid's bound items.
        /// </summary>
        internal IEnumerable<DataGridViewColumn> GetDefaultColumns() {
            yield return new VariableDescriptorColumn(
                new LabelButtonEditingPresenterFactory(this, new TablePagesFactoryFromWatchList())){
                    Name = Resources.String170,
                    DataPropertyName = "InfoVariable",
                    SortMode = DataGridViewColumnSortMode.Automatic,
                    CellTemplate = new VariableDescriptorCell()
                };
            yield return new DataGridViewTextBoxColumn {
                Name = Resources.ValueString,
                SortMode = DataGridViewColumnSortMode.Automatic,
                DataPropertyName = "Value"
            };
            yield return new DataGridViewTextBoxColumn {
                Name = Resources.String195,
                SortMode = DataGridViewColumnSortMode.Automatic,
                DataPropertyName = "VariableType"
            };
        }

        async Task RunSimulateStep(DrawingSimulationService simulatorService) {
            if (simulatorService == null) {
                throw new ArgumentNullException("simulatorService");
            }

            // The flag is raised before the await and cleared in `finally`, so it reads false
            // again even when the step throws.
            _isExecutingSimulatorStep = true;

            try {
                await simulatorService.RunSimulateStep();
            }
            finally {
                _isExecutingSimulatorStep = false;
            }
        }

        async Task NavigateToNode(NModel node) {
            if (node == null) {
                throw new ArgumentNullException("node");
            }

            // Navigation goes ahead only when the active view is an `NDrawingView` and the node
            // belongs to a drawing. Otherwise the method returns without doing anything.
            var activeView = _view.GetActiveView() as NDrawingView;
            if (activeView == null) {
                return;
            }

            var drawing = node.Drawing;
            if (drawing == null) {
                return;
            }

            var mainView = drawing.GetMainView();

            // When the active view is not the node's own drawing view, an already opened tab is
            // activated, or the editor is opened. The view to scroll is then taken from that
            // document's client panel.
            if (activeView != mainView) {
                NUIDocument document = FindAmongOpenedDocuments(drawing.UniqueId);

                if (document != null) {
                    _view.DockManager.DocumentManager.ActiveDocument = document;
                } else {
                    document = await ShowDocumentEditor(drawing.UniqueId, message => MessageBoxEx.Show(
                        _view.Window, message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation));
                }

                mainView = (NDrawingView)((IViewPanel)document.Client).GetMainView();
            }

            if (mainView == null) {
                throw new InvalidOperationException();
            }

            try {
                // A wait cursor is shown while scrolling and restored in `finally`, whatever the
                // outcome.
                mainView.Cursor = Cursors.WaitCursor;
                mainView.ScrollClientRectangleToNode(node.UniqueId);
            } catch (ElementNotFoundException) {
                // A missing element in an unmodified document is rethrown to the caller. For a
                // modified document, the user gets a message naming the node and the document
                // instead.
                if (!mainView.Document.IsModified) {
                    throw;
                }

                MessageBoxEx.Show(
                    _view.Window,
                    string.Format(Resources.ScrollingToModifiedElementFailed, node, ((Macro)mainView.Document).DocumentName),
                    Brand.Current.AppTitle,
                    MessageBoxButtons.OK,
                    JalmenexSystemImages.Exclamation);
            } finally {
                mainView.Cursor = Cursors.Default;
            }
        }

        public IEnumerable<IProjectPropertyPage> CreatePages() {
            yield return new ProjectInformationView(this) {
                Text = Properties.Resources.ProjectInformation
            };

            // The algorithm page is added only when the device adjustment options contain an
            // `AlgorithmPropertiesModel`. If there are several, the first one is used.
            var algorithmPropertiesModel = _deviceAdjustmentOptions.OfType<AlgorithmPropertiesModel>().FirstOrDefault();
            if (algorithmPropertiesModel != null) {
                yield return new AlgorithmPropertiesView(new AlgorithmPropertiesPresenter(algorithmPropertiesModel, this)) {
                    Text = Properties.Resources.AlgorithmInformation
                };
            }
        }

        /// <summary>
        /// The compiler task is raced against a task that becomes canceled when the token fires, so
        /// this method can return on cancellation before the compiler stops. The memory stream
        /// receives the output and is disposed at the end.
        /// </summary>
        async Task RunCompiler(BaseCompiler compiler, CancellationToken cancellationToken) {
            using (var memoryStream = new MemoryStream()) {
                var cancellationTokenCanceledTaskSource = new TaskCompletionSource<bool>();
                var noProgramTask = compiler.RunAsync(memoryStream, false, cancellationToken);
                // If the token is already canceled, `Register` runs the callback at once, so the
                // race ends immediately.
                var cancellationTokenRegistration = cancellationToken.Register(() => cancellationTokenCanceledTaskSource.SetCanceled());

                try {
                    // `WhenAny` yields whichever task finished first. Awaiting that task surfaces
                    // either the compiler's failure or the cancellation.
                    var noProgramAwaitingFinished = await Task.Factory.WhenAny(noProgramTask, cancellationTokenCanceledTaskSource.Task);

                    await noProgramAwaitingFinished.WithAggregatedExceptions();
                } finally {
                    // Disposing the registration keeps a later cancellation from setting the
                    // completion source after this method has finished.
                    cancellationTokenRegistration.Dispose();
                }
            }
        }

        async Task CancelPreviousTaskAndRunNext(Func<CancellationToken, Task> callback, int timeout) {
            if (callback == null) {
                throw new ArgumentNullException("callback");
            }

            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;

            // The source is disposed only after the launched task has been awaited, so its token
            // stays usable for the whole run.
            using (cancellationTokenSource) {
                // A timeout of 0 runs the callback directly. Any other value goes through
                // `StartTaskWithDelay`, with the same token passed to both.
                if (timeout == 0) {
                    await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => callback(cancellationToken), cancellationTokenSource).WithAggregatedExceptions();
                } else {
                    await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => _updatingProgramTaskManager.StartTaskWithDelay(callback, timeout, cancellationToken), cancellationTokenSource).WithAggregatedExceptions();
                }
            }
        }

        async Task EnableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView) {
            if (debuggingSchemeView == null) {
                throw new ArgumentNullException("debuggingSchemeView");
            }

            // The form is switched into debug state first and switched back in the catch below if
            // enabling fails.
            _mainFormState.HandleEnableOnlineDebugMode(_view);
            var cancellation = new CancellationTokenSource();

            try {
                try {
                    await _view.EndDiscoveringDevices().WithAggregatedExceptions();
                    // Debugging starts from a `DisabledOnlineDebugMode` built on a fresh
                    // transport. It runs through the launcher with this method's cancellation
                    // source.
                    await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(
                        () => _onlineDebuggingService.EnableOnlineDebugModeAsync(
                            new DisabledOnlineDebugMode(CreateDebuggingTransport()),
                            debuggingSchemeView,
                            _debuggingSettings,
                            cancellation.Token),
                        cancellation).WithAggregatedExceptions();
                    await StartSchemeToOnlineDebug(debuggingSchemeView, cancellation.Token).WithAggregatedExceptions();
                } catch (AggregateException exception) {
                    _mainFormState.HandleDisableOnlineDebugMode(_view);
                    // Flattening and then taking the base exception unwraps nested aggregates. For
                    // example, an `AggregateException` around another one around an
                    // `OnlineDebuggingException` yields that inner exception, and only its message
                    // is shown.
                    var baseException = exception.Flatten().GetBaseException();

                    // Cancellation is swallowed quietly. Any other failure is shown to the user
                    // and then rethrown as `OperationCanceledException`. Exceptions that are not
                    // `AggregateException` pass through this catch unchanged.
                    if (!(baseException is OperationCanceledException)) {
                        var message = baseException is OnlineDebuggingException
                            ? baseException.Message
                            : baseException.ToString();

                        MessageBoxEx.Show(_view.Window, message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                        throw new OperationCanceledException();
                    }
                }
            } finally {
                cancellation.Dispose();
            }
        }
    }
}
