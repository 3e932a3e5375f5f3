/*
 * Serves commands sent over a named pipe and carries out the project and device actions those
 * commands call back into. The pipe loop runs as an AsyncEnumerator iterator: it waits for one
 * client, gathers each message from one or more reads, decodes it and passes the text to
 * PipeCommandFactory, whose commands run on _currentTaskScheduler and write their replies back to
 * the same pipe. OpenProject, StoreProject and ConnectToDevice report through a callback string,
 * success or failure, instead of throwing to the pipe side. The rest of the file stores a program
 * to the device from the UI, compiles for a build environment and opens macro documents.
 */
using CommandProcessorCommon;
using MVP;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Generators;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Repository;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Wintellect.Threading.AsyncProgModel;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD
{
    public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters,
        IPipeCommands, INotifyPropertyChanged, ISelectVariableService, IProjectSettingsFacade,
        IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier, IProjectModuleModelsContainer,
        IShowingMessage, IMacroesLoader
    {
        /// <summary>
        /// Asks before overwriting the protection key only when the device can take a key and a key
        /// file name is set; answering No ends the method. Otherwise the store runs through
        /// _compilationTaskLauncher, which cancels whatever task it was running before. A generator
        /// out-of-memory error wrapped in a CompilerException is shown as bare message text, and
        /// any other failure is written as the whole exception.
        /// </summary>
        private async Task StoreProgramToDeviceAsync(IMessageAdapter messageStreamOut)
        {
            // The && chain short-circuits, so the dialog appears only when both earlier checks
            // pass.
            if (_currentDeviceDescription.CanSetKey &&
                        !string.IsNullOrEmpty(GetProgramKeyFileName()) &&
                        MessageBoxEx.Show(_view.Window, Resources.WouldLikeRewriteProtectionKey,
                            Brand.Current.AppTitle, MessageBoxButtons.YesNo, JalmenexSystemImages.Information) ==
                        DialogResult.No)
            {
                return;
            }

            // The source is disposed in finally, only after the launched task has finished, failed
            // or been cancelled.
            var cancellationTokenSource = new CancellationTokenSource();
            try
            {
                await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(()
                    => StoreProgramToDeviceAsync(messageStreamOut,
                                                CreateProgrammingController(new DeviceCommunication(_view.Device,
                                                                                _currentDeviceDescription)),
                                                progress: null),
                    cancellationTokenSource).WithAggregatedExceptions();
            }
            catch (AggregateException aggregateException)
            {
                // Flattening nested AggregateExceptions and taking the base exception reaches the
                // innermost cause, which is what the type checks below test.
                var exception = aggregateException.Flatten().GetBaseException();
                if (exception is CompilerException && exception.GetBaseInnerException() is GeneratorOutOfMemoryException)
                {
                    messageStreamOut.WriteMessage(exception.Message);
                    return;
                }
                messageStreamOut.WriteMessage(exception, null);
            }
            finally
            {
                cancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Each yield return 1 suspends the iterator until one pending operation calls the callback
        /// from ae.End(). DequeueAsyncResult then takes that operation's task. The server allows up
        /// to 3 instances of this pipe name and uses message mode, so a message boundary can be
        /// told apart from a partial read.
        /// </summary>
        private IEnumerator<int> ExecutePipeClientCommands(AsyncEnumerator ae, string pipeName)
        {
            using var pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 3, PipeTransmissionMode.Message, PipeOptions.Asynchronous);

            var pipeCommandFactory = new PipeCommandFactory();

            // Waiting for the connection is the first suspension; the loop below starts only after
            // a client has connected.
            Task.Factory.
                FromAsync(pipeServer.BeginWaitForConnection, pipeServer.EndWaitForConnection, null)
                .ContinueWith(t => ae.End()(t), TaskContinuationOptions.ExecuteSynchronously);
            yield return 1;
            ae.DequeueAsyncResult();

            // One read takes at most 256 bytes, which is 128 UTF-16 characters; a longer message
            // arrives over more than one read and the parts are joined before parsing.
            var buffer = new byte[256];
            using var messageBytes = new MemoryStream();

            // Runs until a read returns 0 bytes; the using declarations then dispose the buffer
            // stream and the pipe when the iterator ends.
            while (true)
            {
                Task<int>.Factory.FromAsync(pipeServer.BeginRead, pipeServer.EndRead, buffer, 0, buffer.Length, null, TaskCreationOptions.None)
                    .ContinueWith(t => ae.End()(t), TaskContinuationOptions.ExecuteSynchronously);
                yield return 1;

                var readTask = (Task<int>)ae.DequeueAsyncResult();
                var read = readTask.Result;
                Trace.WriteLine("Прочитано - " + read);

                // A 0-byte read means the client closed its end, so no more messages can arrive.
                if (read == 0)
                {
                    break;
                }

                messageBytes.Write(buffer, 0, read);
                // While IsMessageComplete is false, the bytes read so far are only part of one
                // message and stay in messageBytes until the rest arrives.
                if (!pipeServer.IsMessageComplete)
                {
                    continue;
                }

                // Decodes as UTF-16 little-endian. Trailing '\0' characters are trimmed so a
                // client that pads its message buffer with zeros still yields clean command text.
                string message = Encoding.Unicode.GetString(messageBytes.ToArray()).TrimEnd('\0');
                // Clears the accumulator so the next message starts from empty.
                messageBytes.SetLength(0);

                // Commands run on _currentTaskScheduler rather than on the I/O thread. The message
                // is decoded before the continuation is queued, so the next read cannot change it.
                readTask.ContinueWith(t =>
                    {
                        Trace.WriteLine(message);

                        // One message can yield several commands. Each one gets its own try so
                        // that a failing command is reported and the rest still run. If
                        // CreatePipeCommands itself throws, this continuation faults, and the
                        // OnlyOnFaulted continuation below sends that error to the client as
                        // "Failure: ...".
                        foreach (var pipeCommand in pipeCommandFactory.CreatePipeCommands(message, this))
                        {
                            try
                            {
                                pipeCommand.Execute(res => WriteAsync(pipeServer, res));
                            }
                            catch (Exception ex)
                            {
                                WriteAsync(pipeServer, "Failure: " + ex.GetBaseException().Message);
                            }
                        }
                    }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _currentTaskScheduler)
                    .ContinueWith(t => WriteAsync(pipeServer, "Failure: " + t.Exception.GetBaseException().Message),
                        CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _currentTaskScheduler);
            }
        }

        /// <summary>
        /// This is async void, so any exception that escaped would not reach the caller; everything
        /// is caught and passed to the callback instead. The opened document must be a
        /// DrawingDocument. It is compiled from the active view with stopOnError false and
        /// showResult true, and the compiled output goes to a memory stream that is then thrown
        /// away. Errors found while opening go to the callback through streamOut.
        /// </summary>
        public async void OpenProject(string fileName, Action<string> callback)
        {
            var streamOut = new PipeErrorStreamOut(message => callback(string.Format(Resources.Failure, message)));

            try
            {
                var document = await _view
                    .SerializationPresenter.OpenFileProjectAsync(fileName, streamOut, _importComponentToProjectService)
                    .WithAggregatedExceptions();

                if (document is not DrawingDocument doc)
                {
                    throw new InvalidOperationException();
                }

                // The cast throws if the active view is not a DrawingView; the catch below turns
                // that into a failure callback.
                var op = (DrawingView)_view.GetActiveView();
                var compiler = doc.CreateCompiler(op, showResult: true);

                using var ms = new MemoryStream();

                await compiler.RunAsync(ms, stopOnError: false);


                callback.Invoke("OpenProject " + fileName);
            }
            catch (Exception ex)
            {
                callback(string.Format(Resources.Failure, ex.GetBaseException()));
            }
        }

        /// <summary>
        /// Returns at once; opening and storing go on in the continuation. A faulted open gives
        /// only the generic can't-open message, not its cause. The success callback is handed to
        /// the three-argument StoreProgramToDeviceAsync, which decides when to call it.
        /// </summary>
        public void StoreProject(string fileName, Action<string> callback)
        {
            var streamOut = new PipeErrorStreamOut(message => callback(string.Format(Resources.Failure, message)));

            _view.SerializationPresenter.OpenFileProjectAsync(fileName, streamOut, _importComponentToProjectService)
                .ContinueWith(async t =>
                {
                    if (t.IsFaulted)
                    {
                        callback(string.Format(Resources.Failure, string.Format(Resources.CanNotOpeFile, fileName)));
                        return;
                    }

                    try
                    {
                        await StoreProgramToDeviceAsync(streamOut,
                                                        CreateProgrammingController(new DeviceCommunication(_view.Device,
                                                                                        _currentDeviceDescription)),
                                                        () => callback("StoreProject " + fileName)).WithAggregatedExceptions();

                    }
                    catch (ProgrammableRelayException pre)
                    {
                        streamOut.WriteMessage(pre.Message);
                    }
                    catch (AggregateException ex)
                    {
                        streamOut.WriteMessage(ex.Flatten().GetBaseInnerException().Message);
                    }
                    catch (Exception ex)
                    {
                        streamOut.WriteMessage(ex.Message);
                    }
                });
        }

        /// <summary>
        /// Stops any discovery that is running, applies the chosen port and speed to the shared
        /// device, then starts discovery again. The local result is a race flag: 0 means undecided,
        /// 1 means a device was found and 2 means timed out. CompareExchange lets only the first of
        /// the two outcomes call the callback. For example, if the timeout fires first and sets
        /// result to 2, a device found afterwards sees a nonzero result and stays silent.
        /// </summary>
        public async void ConnectToDevice(SettingSerialPort.SettingPort settings, Action<string> callback)
        {
            await _view.EndDiscoveringDevices();
            Device device = _view.Device;
            device.PortName = settings.Port;
            device.BaudRate = Convert.ToInt32(settings.bPS);

            int result = 0;
            if (callback != null)
            {
                TaskScheduler.Default.Delay(5000, () =>
                {
                    if (Interlocked.CompareExchange(ref result, 2, 0) != 0)
                    {
                        return;
                    }

                    callback(string.Format(Resources.Failure, Resources.DeviceNotFound));
                });
            }

            _view.BeginDiscoveringDevices(deviceDescription =>
            {
                // Null descriptions are ignored, so discovery keeps reporting until a real device
                // appears.
                if (callback is null || deviceDescription == null)
                {
                    return;
                }
#pragma warning disable IDE0059 // Unnecessary assignment of a value
                if (Interlocked.CompareExchange(ref result, 1, 0) != 0)
                {
                    return;
                }
#pragma warning restore IDE0059 // Unnecessary assignment of a value
                callback.Invoke("ConnectToDevice " + deviceDescription.Name);
                // Nulling the callback makes any later discovery report return at the null check
                // above.
                callback = null;
            });
        }

        private async void PresenterOnChildNodeInserted(object sender, NChildNodeEventArgs e)
        {
            if (_view.ActiveDocument == null)
            {
                return;
            }
        }

        /// <summary>
        /// Reads the configuration parameters from the compiler itself and passes them to
        /// WriteUserProgram together with the controller, view and device description; the bool it
        /// returns is passed back unchanged.
        /// </summary>
        private async Task<bool> CompileInBackground(IBuildEnvironment buildEnvironment, BaseCompiler compiler, IProgrammingController programmingController,
                                                   IProgrammingView programmingView, DeviceDescription deviceDescription, IMessageStreamOut errorStreamOut)
        {
            return await buildEnvironment.WriteUserProgram(compiler, programmingController, programmingView, deviceDescription,
                compiler.GetConfigurationParameters(), errorStreamOut).WithAggregatedExceptions();
        }

        /// <summary>
        /// If the macro is already open, that document is activated and returned without loading it
        /// again. Otherwise the macro is loaded from its template, and any warnings gathered while
        /// loading are joined with "&lt;br/&gt;" and passed to failedCallback, which may be null.
        /// The wait cursor is reset in finally on every path.
        /// </summary>
        public async Task<NUIDocument> OpenMacroReportingProgress(Guid documentId, Action<string> failedCallback)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                var openedDocument = FindAmongOpenedDocuments(documentId);

                if (openedDocument != null)
                {
                    _view.DockManager.DocumentManager.ActiveDocument = openedDocument;
                    return openedDocument;
                }
                // Clearing first means the joined message holds only warnings from this load.
                WarningCollector.Clear();
                var document = await _serializationPresenter.OpenMacroAsync(_macroTemplateRepository.GetTemplate(documentId),
                                                                            _view, _importComponentToProjectService).WithAggregatedExceptions();
                var message = WarningCollector.Get("<br/>");
                if (!string.IsNullOrEmpty(message))
                {
                    failedCallback?.Invoke(message);
                }
                return document;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
