/*
 * Runs the command-line pipe server for the presenter. It waits for a client on the named pipe,
 * reads each UTF-16 message and turns it into commands through PipeCommandFactory, with the
 * presenter as their target. It runs those commands and writes their replies back on the same
 * pipe. When the client disconnects, the pipe is disposed and a fresh server instance waits for
 * the next client, so clients are served one after another. A failure while parsing or running a
 * command only sends a "Failure:" reply; any other exception ends the loop and faults the returned
 * task.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Pipes;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;
using DomainTemplates;
using MVP;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter : BasePresenter<IFormView>,
        IConfigurationParameters,
        INotifyPropertyChanged,
        IPipeCommands,
        ISelectVariableService,
        IProjectSettingsFacade,
        IDeviceDescriptor,
        INetworkDevicesInfo,
        IProjectModifier,
        IShowingMessage,
        IMacroesLoader,
        IMainPresenter,
        ISchemeDocumentCollection,
        ISimulationController,
        IElementEditorPresenter,
        IDomainEventHandler<DeviceTargetWasDeployedEvent>,
        ILoadVisualizationModuleService
    {
        /// <summary>
        /// Started from the command line: the pipe of that name then takes commands for the
        /// program.
        /// </summary>
        internal Task PipeLineCommandAsync(string pipeName) => StartPipeServer(pipeName);

        private async Task StartPipeServer(string pipeName)
        {
            while (true)
            {
                // Message mode with up to 3 server instances; the buffer below starts at 512 bytes
                // and grows, so a longer command is read in several parts and parsed as one message.
                var pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 3, PipeTransmissionMode.Message,
                    PipeOptions.Asynchronous);

                Exception pipeEx = null;
                try
                {
                    var pipeCommandFactory = new PipeCommandFactory();
                    await pipeServer.WaitForConnectionAsync();
                    var buffer = new byte[512];
                    while (true)
                    {
                        var bytes = await pipeServer.ReadAsync(buffer, 0, buffer.Length);
                        // Keeps reading until the message is complete, doubling the buffer
                        // whenever it is full. For example, 512 bytes read with more pending gives
                        // a 1024-byte buffer, and the next read fills offsets 512 to 1023. A
                        // zero-byte read ends this loop early.
                        while (bytes != 0 && !pipeServer.IsMessageComplete)
                        {
                            if (bytes == buffer.Length) Array.Resize(ref buffer, buffer.Length * 2);
                            var more = await pipeServer.ReadAsync(buffer, bytes, buffer.Length - bytes);
                            if (more == 0) break;
                            bytes += more;
                        }
                        Trace.WriteLine(@$"Прочитано - {bytes}");
                        if (bytes != 0)
                        {
                            try
                            {
                                // Decodes two bytes per char and drops trailing NUL chars before
                                // the text is parsed into commands.
                                var receivedData = Encoding.Unicode.GetString(buffer, 0, bytes).TrimEnd('\0');
                                Trace.WriteLine(receivedData);
                                var pipeCommands =
                                    pipeCommandFactory.CreatePipeCommands(receivedData, this);
                                foreach (var pipeCommand in pipeCommands)
                                {
                                    try
                                    {
                                        // Each command gets a callback that sends its replies as
                                        // messages on this pipe.
                                        pipeCommand.Execute(message => WriteAsync(pipeServer, message));
                                    }
                                    catch (Exception exc)
                                    {
                                        // The write task is discarded, so the next command runs
                                        // without waiting for this reply. A failing command does
                                        // not stop the remaining ones.
                                        _ = WriteAsync(pipeServer, "Failure: " + exc.GetBaseException().Message);
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                _ = WriteAsync(pipeServer, "Failure: " + exception.GetBaseException().Message);
                            }
                        }
                        else
                        {
                            // A zero-byte read means the client closed its end. Leaving the inner
                            // loop disposes this instance, and the outer loop then creates a new
                            // one.
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is kept so the pipe can be disposed in finally before it is
                    // rethrown.
                    pipeEx = ex;
                }
                finally
                {
                    if (pipeServer != null) pipeServer.Dispose();
                    // Rethrows with the original stack trace, which leaves the outer loop and
                    // stops the server.
                    if (pipeEx != null) ExceptionDispatchInfo.Capture(pipeEx).Throw();
                }
            }
        }

        /// <summary>
        /// Sends the reply as one message, in UTF-16 like the commands that the client sends.
        /// </summary>
        private static async Task WriteAsync(PipeStream pipe, string message)
        {
            var bytes = Encoding.Unicode.GetBytes(message);
            await pipe.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}
