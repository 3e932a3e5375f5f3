/*
 * Subscribes one open project document to variable-consistency domain events and hands back the
 * subscriptions so they can be cancelled later. The presenter keeps these registrations per
 * drawing document in a dictionary. For that document, a nested registrator builds four handlers
 * from the document, its variable manager and the presenter's variables panel and variable
 * reference service. It then registers them with the static DomainEvents hub. Each registration is
 * returned as an IDisposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.IO.Ports;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Timers;
using System.Windows.Controls;
using System.Xml.Serialization;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using Jalmenex.ProgrammableRelay.Interfaces;
using Jalmenex.TransportLevel;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.TargetPlatformTransition;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Services;
using Simulator;
using System.Windows.Forms;
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.Services;
using DomainTemplates;
using System.Collections;
using ProgramRelayFBD.ApplicationLayer;
using CommandProcessor;
using static CommandProcessor.Command;
using Jalmenex.ProgrammableRelay.Interfaces;
using System.Buffers.Binary;
using AddOn.Messages;
using System.Dynamic;
using System.Text.Json;
using System.Management;
using ProgramRelayFBD.DomainLayer.Project;
using System.Text.Encodings.Web;
using MVP;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter : BasePresenter<IFormView>,
            IConfigurationParameters,
            IPipeCommands,
            INotifyPropertyChanged,
            ISelectVariableService,
            IProjectSettingsFacade,
            IDeviceDescriptor,
            INetworkDevicesInfo,
            IProjectModifier,
            IShowingMessage,
            IMacroesLoader,
            IMainPresenter, ISchemeDocumentCollection, ISimulationController,
            IElementEditorPresenter,
            IDomainEventHandler<DeviceTargetWasDeployedEvent>,
            ILoadVisualizationModuleService
    {
        /// <summary>
        /// The registrations of the variable-consistency handlers of each open project document.
        /// </summary>
        private readonly Dictionary<DrawingDocument, List<IDisposable>> _domainEventRegistrations = new();

        /// <summary>
        /// Binds one drawing document to its owning presenter so the document's handlers can use
        /// the presenter's private services, which a nested class is allowed to read.
        /// </summary>
        private sealed class DomainEventRegistrator {
            private readonly DrawingDocument projectDocument;
            private readonly FormPresenter formPresenter;

            /// <summary>
            /// Only stores both references; no handler is created or registered until Register is
            /// enumerated.
            /// </summary>
            public DomainEventRegistrator(DrawingDocument projectDocument, FormPresenter formPresenter) {
                this.projectDocument = projectDocument;
                this.formPresenter = formPresenter;
            }

            /// <summary>
            /// Iterator method, so each handler is built and subscribed only when enumeration
            /// reaches it, and nothing happens if the result is never enumerated. A full
            /// enumeration yields six disposables for four handler objects, and enumerating twice
            /// registers everything twice.
            /// </summary>
            public IEnumerable<IDisposable> Register() {
                // One instance serves both the local and the remote type-change event, so both
                // routes reach the same handler state for this document.
                var typeChangedHandler = new VariableTypeChangedHandler(
                    projectDocument,
                    formPresenter._variablesPanelPresenter,
                    projectDocument.ManagerInfoVariables,
                    formPresenter._variableReferenceService
                );
                // The returned IDisposable is the only handle to this subscription; dropping it
                // leaves the handler attached to DomainEvents.
                yield return DomainEvents.RegisterHandler<VariableTypeChangedEvent>(typeChangedHandler.Handle);
                yield return DomainEvents.RegisterHandler<RemoteVariableTypeChangedEvent>(typeChangedHandler.Handle);

                // Gets no variable reference service, unlike the type handlers; like the type
                // handler, it is shared by the local and remote name-change events.
                var nameChangedHandler = new VariableNameChangedHandler(
                    formPresenter._variablesPanelPresenter,
                    projectDocument,
                    projectDocument.ManagerInfoVariables
                );
                yield return DomainEvents.RegisterHandler<VariableNameChangedEvent>(nameChangedHandler.Handle);
                yield return DomainEvents.RegisterHandler<RemoteVariableNameChangedEvent>(nameChangedHandler.Handle);

                // Registered for array type changes only; there is no remote counterpart here.
                var arrayTypeChangedHandler = new ArrayTypeChangedHandler(
                    projectDocument,
                    projectDocument.ManagerInfoVariables,
                    formPresenter._variablesPanelPresenter,
                    formPresenter._variableReferenceService
                );
                yield return DomainEvents.RegisterHandler<ArrayTypeChangedEvent>(arrayTypeChangedHandler.Handle);

                // Built from only the document and its variable manager, and handles
                // VariableReplacedEvent instead of an event named after its class.
                var arrayVariableChangedHandler = new VariableChangedByArrayHandler(
                    projectDocument,
                    projectDocument.ManagerInfoVariables);
                yield return DomainEvents.RegisterHandler<VariableReplacedEvent>(
                    arrayVariableChangedHandler.Handle);
            }
        }
    }
}
