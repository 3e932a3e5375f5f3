/*
 * Runs a named-pipe server that waits for a client, reads each client message in full, turns its
 * text into pipe commands and runs them. Replies and failures go back through the same pipe. When
 * the client disconnects, that pipe instance is disposed and a new one is created for the next
 * connection. The loop has no exit condition; it ends only if an exception escapes, for example
 * from waiting for a connection or from reading.
 */
using CommunityToolkit.Mvvm.Messaging;
using MVP;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using Nevron.Collections;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ControlLibrary;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Jalmenex.TransportLevel;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters, IProjectSettingsFacade, INetworkDevicesInfo,
                                     IProjectModifier, IShowingMessage, IPipeCommands, IMacroesLoader,
                                     INotifyPropertyChanged, IElementEditorPresenter,
                                     ISelectVariableService, ISimulationController, IDeviceDescriptor,
                                     IDomainEventHandler<DeviceTargetWasDeployedEvent>, IMainPresenter,
                                     ILoadVisualizationModuleService, ISchemeDocumentCollection
{
/// <summary>
/// The pipe name is supplied by the caller, and the method runs on this presenter, which is passed
/// to every command it creates.
/// </summary>
private async Task ServePipeClients(string pipeName)
        {
            while (true)
            {
                // Message mode keeps each client write as a separate message, which the
                // IsMessageComplete check below relies on. The name allows up to 3 server
                // instances, but this loop opens only one at a time.
                using (var pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 3, PipeTransmissionMode.Message,
                    PipeOptions.Asynchronous))
                {
                    // A new factory is created for every connection.
                    var factory = new PipeCommandFactory();
                    // Nothing is read until a client has connected.
                    await pipeServer.WaitForConnectionAsync();
                    {
                        // A single read takes at most 512 bytes, which is 256 UTF-16 characters. A
                        // longer message arrives over several reads, which are collected until the
                        // message is complete and then decoded as one text.
                        var buffer = new byte[512];
                        var received = new System.IO.MemoryStream();
                        while (true)
                        {
                            var readAsync = await pipeServer.ReadAsync(buffer, 0, buffer.Length);
                            // Logs how many bytes each read returned.
                            Trace.WriteLine("Прочитано - " + readAsync);
                            // A read of zero bytes means the client closed its end. The else
                            // branch then leaves the inner loop so the pipe is disposed and a
                            // fresh one can wait.
                            if (readAsync > 0)
                            {
                                received.Write(buffer, 0, readAsync);
                                // Reads are collected until the message is complete, so a
                                // 1,200-byte message arrives as reads of 512, 512 and 176 bytes
                                // before it is decoded.
                                if (!pipeServer.IsMessageComplete)
                                    continue;
                                var data = received.ToArray();
                                // Clears the collected bytes so the next message starts empty
                                // while the buffer's storage is kept.
                                received.SetLength(0);
                                try
                                {
                                    // Encoding.Unicode decodes UTF-16 little-endian text; trailing
                                    // null characters are trimmed before parsing.
                                    var command = Encoding.Unicode.GetString(data, 0, data.Length).TrimEnd('\0');
                                    Trace.WriteLine(command);
                                    // One message can yield several commands, which run in order.
                                    var commands = factory.CreatePipeCommands(command, this);
                                    foreach (var pipeCommand in commands)
                                    {
                                        try
                                        {
                                            // The callback lets a command send any number of
                                            // replies to the client while it runs, and each reply
                                            // is also traced.
                                            pipeCommand.Execute(message =>
                                            {
                                                WriteAsync(pipeServer, message);
                                                Trace.WriteLine(message);
                                            });
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failing command reports its innermost exception
                                            // message, and the remaining commands of the same
                                            // message still run.
                                            WriteAsync(pipeServer, "Failure: " + ex.GetBaseException().Message);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure while decoding or creating commands sends a single
                                    // failure reply and skips the whole message; the connection
                                    // stays open for the next one.
                                    WriteAsync(pipeServer, "Failure: " + ex.GetBaseException().Message);
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
}
}
