/*
 * Handles the editor commands for compiling the user program, discovering the device, saving the
 * project, importing macros, writing the program to the device and scrolling to a node that caused
 * an error. CompileWithMessage hands UpdateUserProgramAsync to the presenter as a delayed
 * callback, and that method reports its results through status messages. StartDeviceDiscovery
 * stores the running discovery task in _currentDeviceDiscoveryTask, and StopDeviceDiscoveryAsync
 * awaits whatever task that field holds. The async void handlers catch the failures they expect
 * and show them in message boxes or the status panel, and any other exception escapes the handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Linq;

using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;

using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.DomainLayer.Helpers;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Sim = Simulator.Models;
using ProgramRelayFBD.Macroes;
using MacroInfo = ProgramRelayFBD.DomainLayer.Classes.FisItems.MacroInfo;
using ProgramRelayFBD.Controls;
using System.Threading;
using Jalmenex.ProgrammableRelay.Exceptions;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Microsoft.Runtime.CompilerServices;
using Wintellect.Threading.AsyncProgModel;
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD
{
    public partial class Form1 :
        IModifiedEventHandler,
        IScanDevice,
        IProgress<Tuple<int, object>>,
        IObjectPropertyView,
        IManagerHelloWindow,
        IDeviceDescriptionContainer,
        ISerializationView,
        IListMacroes,
        IUpdateUserProgramService
    {
        #region Public functions
        public async void CompileWithMessage(string message, int timeout)
        {
            // Must be called on the UI thread; a call from any other thread fails at once, before
            // the status is touched or a compile is scheduled.
            if (InvokeRequired)
            {
                throw new InvalidOperationException();
            }

            this.ResetStatusMessage();

            try
            {
                // The presenter waits for the timeout and then runs UpdateUserProgramAsync. The
                // task is wrapped with WithAggregatedExceptions so that the catch below receives
                // an AggregateException, whose innermost exception text becomes the error status.
                await _presenter.UpdateProgramWithDelayAsync(UpdateUserProgramAsync, timeout).WithAggregatedExceptions();
            }
            catch (AggregateException exception)
            {
                SetErrorMessage(exception.Flatten().GetBaseInnerException().ToString());
            }
        }

        public async void ShowPortSettingsAsync()
        {
            await ShowPortSettings();
        }
        #endregion

        #region Private functions
        private async Task StartDeviceDiscovery(IProgress<Tuple<int, object>> progressHost, CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                // Reading Token throws ObjectDisposedException if the source has already been
                // disposed, and the outer catch handles that case silently.
                var cancellationToken = cancellationTokenSource.Token;
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                //стандартная работа с устройством недоступна без его инициализации
                if (!_presenter.IsOfflineMode)
                {
                    try
                    {
                        // Connection testing only happens online. In offline mode the method goes
                        // straight to the delay and then starts discovery.
                        var result = await device.OpenAndTestConnectionAsync(cancellationToken).WithAggregatedExceptions();

                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        // Reports code 1 with the device value and 0f on success, or code 0 with
                        // the device error on failure. Code 5 with an empty string then follows in
                        // both cases.
                        progressHost.Report(result
                            ? new Tuple<int, object>(1, new object[] {device.Dev.Value, 0f})
                            : new Tuple<int, object>(0, device.Dev.Error));

                        progressHost.Report(new Tuple<int, object>(5, string.Empty));
                    }
                    catch (AggregateException exception)
                    {
                        // Every handler branch returns true, so nothing is rethrown. A
                        // cancellation is ignored, and any other failure is reported as code 5
                        // with its base message followed by code 0 with an empty string.
                        exception.Flatten().Handle(item =>
                        {
                            if (item is OperationCanceledException)
                            {
                                return true;
                            }

                            var exceptionMessage = item.GetBaseException().Message;
                            progressHost.Report(new Tuple<int, object>(5, exceptionMessage));
                            progressHost.Report(new Tuple<int, object>(0, string.Empty));
                            return true;
                        });
                    }
                }

                // A cancellable pause of 1000 taken between the connection test and the start of
                // discovery.
                await Jalmenex.General.TaskExtensions.Delay(new TaskCompletionSource<bool>(), 1000, cancellationToken);

                // The new discovery task is published atomically, so StopDeviceDiscoveryAsync
                // always sees the latest task. The previous reference is overwritten without being
                // awaited.
                Interlocked.Exchange(
                    ref _currentDeviceDiscoveryTask,
                    DiscoverDevicesAsync(progressHost, cancellationTokenSource));
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private async Task StopDeviceDiscoveryAsync()
        {
            // The field is read once into a local so that a concurrent Interlocked.Exchange cannot
            // change which task is awaited. The field is not cleared afterwards.
            var task = _currentDeviceDiscoveryTask;
            if (task != null)
            {
                try
                {
                    await task.WithAggregatedExceptions();
                }
                catch (AggregateException exception)
                {
                    // Handle returns true only for cancellations, so any other inner exception is
                    // rethrown inside a new AggregateException to the caller.
                    exception.Flatten().Handle(item => item is OperationCanceledException);
                }
            }
        }
        #endregion


        public async void SaveRequestCoreAsync(CommandContextEventArgs e)
        {
            // Nothing happens when CanSaveProject rejects the context.
            if (CanSaveProject(e.Context))
            {
                Focus();
                DrawingDocument projectDocument = GetProjectDocument();
                try
                {
                    // Saves with isAuotSave set to true. Only InvalidOperationException and
                    // NotSupportedException, as base exceptions, are turned into message boxes;
                    // every other failure leaves this async void method unhandled.
                    await _serializationPresenter.SaveProject(projectDocument, isAuotSave: true).WithAggregatedExceptions();
                }
                catch (AggregateException exception) when (exception.GetBaseException() is InvalidOperationException)
                {
                    MessageBoxEx.Show(this, exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                }
                catch (AggregateException exception) when (exception.GetBaseException() is NotSupportedException)
                {
                    MessageBoxEx.Show(this, exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                }
            }
        }

        private async void ImportMacros(object sender, CommandContextEventArgs e)
        {
            // The dialog is disposed in the outer finally whatever the user chooses.
            var dialog = new OpenFileDialog();

            try
            {
                dialog.Filter = Resources.String17 + @" (*.tpl)|*.tpl";
                dialog.FilterIndex = 1;
                dialog.RestoreDirectory = true;
                dialog.Title = Resources.String21;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Declared outside the try so that the finally can dispose the stream even
                    // when extracting or importing the macros throws.
                    Stream fileToImport = null;
                    string errorString = null;
                    try
                    {
                        using (new WaitCursor(this))
                        {
                            fileToImport = File.OpenRead(dialog.FileName);
                            await _presenter.ImportMacros(_presenter.ExtractMacros(fileToImport));
                        }
                    }
                    catch (AggregateException exception)
                    {
                        // For an AggregateException the full text of the innermost exception is
                        // shown; for any other exception only its base message is shown.
                        errorString = exception.Flatten().GetBaseInnerException().ToString();
                    }
                    catch (Exception exception)
                    {
                        errorString = exception.GetBaseException().Message;
                    }
                    finally
                    {
                        if (fileToImport != null)
                        {
                            fileToImport.Dispose();
                        }
                    }

                    // The error is shown only after the wait-cursor scope and the stream have been
                    // released, so the message box does not appear under a wait cursor.
                    if (!String.IsNullOrEmpty(errorString))
                    {
                        MessageBoxEx.Show(this, errorString, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                    }
                }
            }
            finally
            {
                dialog.Dispose();
            }
        }

        private async void WriteProgramInUsbMode(object sender, CommandContextEventArgs e)
        {
            await ShowPortSettings();
        }

        private async void WriteProgram(object sender, CommandContextEventArgs e)
        {
            // An invocation is ignored while the command is disabled.
            if (!e.Context.GetEnabled())
            {
                return;
            }

            try
            {
                // The command stays disabled for the whole write and is re-enabled in the finally,
                // even on failure. Only NotSupportedException is shown to the user; other
                // exceptions escape this async void handler.
                Program.CommandsManager.SetEnabledCommand(e.Context, false);
                await _presenter.WriteProgram(deviceDescription);
            }
            catch (NotSupportedException exception)
            {
                MessageBoxEx.Show(this, exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
            finally
            {
                Program.CommandsManager.SetEnabledCommand(e.Context, true);
            }
        }

        private async void ScrollCanvasToNode(object sender, MouseEventArgs e)
        {
            CompilerErrorData tag;
            // Works only when the status panel's Tag holds a CompilerErrorData; any other status
            // leaves the click with no effect.
            if ((tag = statusPanelMessage.Tag as CompilerErrorData) == null)
            {
                return;
            }

            try
            {
                Cursor = Cursors.WaitCursor;

                //прокрутка до элемента, вызвавшего ошибку
                await _presenter.ScrollCanvasToNode(tag.Nodes.OfType<NModel>().FirstOrDefault());
            }
            catch (Exception exception)
            {
                MessageBoxEx.Show(this, exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
            finally
            {
                // The cursor is restored in the finally, so a failed scroll still clears the wait
                // cursor.
                Cursor = Cursors.Default;
            }
        }

        private async Task UpdateUserProgramAsync(CancellationToken cancellationToken)
        {
            // The active drawing document is preferred, and the project document is used when
            // there is no active one. If neither is found, drawingDocument is null and the lookup
            // below yields null.
            DrawingDocument drawingDocument = GetActiveDocument<DrawingDocument>() ?? GetProjectDocument();

            // The view is matched by an exact, culture-invariant comparison with
            // Resources.MainView; without that view nothing is compiled.
            NView drawingView = drawingDocument?.Views.Cast<NView>().FirstOrDefault(
                item =>
                    String.Equals(item.Name, Resources.MainView, StringComparison.InvariantCulture));
            if (drawingView == null)
            {
                return;
            }

            BaseCompiler compiler = drawingDocument.CreateCompiler((DrawingView)drawingView, true);
            try
            {
                await _presenter.RunCompilerWithCancellation(compiler, cancellationToken).WithAggregatedExceptions();

                // A compile cancelled after it finished still skips the warning report.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var nodes =
                    ((WarningElementService)
                        drawingDocument.GetServiceOfType(typeof(WarningElementService)))
                        .GetHighlightedElements()
                        .ToArray();

                // With no highlighted elements the method returns without setting a new status.
                if (nodes.Length == 0)
                {
                    return;
                }

                // Elements are split by whether they are Connectors. For example, two connectors
                // and one other element give MustBeDelayLine the arguments 2 and 1; a missing
                // group counts as 0.
                var nodeGroups = nodes.GroupBy(key => key is Connector).ToList();
                var warningMessageGroup = nodeGroups.FirstOrDefault(item => item.Key);
                var errorMessageGroup = nodeGroups.FirstOrDefault(item => !item.Key);
                var warningString = String.Format(
                    Resources.MustBeDelayLine,
                        warningMessageGroup != null ? warningMessageGroup.Count() : 0,
                        errorMessageGroup != null ? errorMessageGroup.Count() : 0);
                // The warning carries the highlighted nodes, and ScrollCanvasToNode reads such
                // node lists back from the status panel's Tag.
                SetStatusMessage(
                    new CompilerErrorData(warningString, ProgramErrorSeverityStatus.Warning)
                    {
                        Icon = iconExclamation,
                        Nodes = nodes
                    });
            }
            catch (AggregateException exception)
            {
                // Every branch returns true, so no inner exception is rethrown from here.
                exception.Flatten().Handle(item =>
                {
                    // Once cancellation has been requested, every inner exception is ignored,
                    // whatever its type.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return true;
                    }

                    switch (item)
                    {
                        case ObjectDisposedException _:
                        {
                            return true;
                        }

                        case CompilerException compilerException:
                        {
                            // The compiler instance is passed along together with the exception.
                            HandleCompilerException(compilerException, compiler);
                            return true;
                        }

                        case VisualizationCompilationException visualizationException:
                        {
                            SetStatusMessage(visualizationException.Message, ProgramErrorSeverityStatus.Error, iconExclamation);
                            return true;
                        }

                        case KeyFileNotFoundException keyFileException:
                        {
                            SetStatusMessage(keyFileException.Message, ProgramErrorSeverityStatus.Error, iconExclamation);
                            return true;
                        }

                        case GeneratorException _:
                        {
                            SetStatusMessage(item.Message, ProgramErrorSeverityStatus.Error, iconExclamation);
                            return true;
                        }
                    }

                    // Any type not matched above is shown as the full text of its base exception.
                    SetStatusMessage(item.GetBaseException().ToString(), ProgramErrorSeverityStatus.Error, iconExclamation);
                    return true;
                });
            }
            catch (Exception generalException)
            {
                // Catches failures that do not arrive wrapped in an AggregateException, such as
                // those from the warning-service lookup, and shows their base exception text as an
                // error.
                SetStatusMessage(generalException.GetBaseException().ToString(), ProgramErrorSeverityStatus.Error, iconExclamation);
            }
        }
    }
}
