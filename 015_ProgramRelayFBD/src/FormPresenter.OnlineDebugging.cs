/*
 * Runs the form presenter's online-debugging flows: attaching a debugging scheme view to a running
 * program while device events are subscribed, recovering when the device stops answering, and
 * starting debug mode from a posted callback. Each flow awaits an operation wrapped by
 * WithAggregatedExceptions, catches AggregateException and flattens it. The attach and reconnect
 * paths treat OperationCanceledException as a quiet outcome, while other failures are reported in
 * a message box on the main window. The start command context is re-enabled once attaching ends,
 * and the device-not-answered path turns debug mode off before asking the user how to continue.
 */
using System;
using System.ComponentModel;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Mx.ProtocolCommon;
using Mx.ProtocolCommon.Commands.MxApp;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ContentUpdater.TransportCopyConnect;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces.Properties;
using Jalmenex.General;
using Jalmenex.Plugin.Updater.ProgramRelayFBD;
using Jalmenex.Prd.Online.Launcher;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Common.AdditionalServices;
using Jalmenex.ProgrammableRelay.Common.CommandSettings;
using Jalmenex.ProgrammableRelay.Common.Configuration;
using Jalmenex.ProgrammableRelay.Common.Descriptors;
using Jalmenex.ProgrammableRelay.Common.Enums;
using Jalmenex.ProgrammableRelay.Common.Errors;
using Jalmenex.ProgrammableRelay.Common.Errors.Descriptors;
using Jalmenex.ProgrammableRelay.Common.Errors.Handlers;
using Jalmenex.ProgrammableRelay.Common.Core;
using Jalmenex.ProgrammableRelay.Common.Core.Converters;
using Jalmenex.ProgrammableRelay.Common.Core.Editors;
using Jalmenex.ProgrammableRelay.Common.Core.Request;
using Jalmenex.ProgrammableRelay.Common.Core.Requests;
using Jalmenex.ProgrammableRelay.Common.Descriptors.Memories;
using Jalmenex.ProgrammableRelay.Common.Errors.Interfaces;
using Jalmenex.ProgrammableRelay.Common.Events.Eventlist;
using Jalmenex.ProgrammableRelay.Common.Exceptions.Errors;
using ProgramRelayFbd.Messages.Mx.Core.Plugin;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.CommandHandlers;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.AdditionalClasses;
using ApplicationContext = ProgramRelayFBD.DomainLayer.Interfaces.ApplicationContext;

namespace ProgramRelayFBD
{
    public sealed partial class FormPresenter : MVP.BasePresenter<IFormView>,
        IConfigurationParameters,
        IPipeCommands,
        INotifyPropertyChanged,
        ApplicationLayer.ISelectVariableService,
        IProjectSettingsFacade,
        IDeviceDescriptor,
        INetworkDevicesInfo,
        IProjectModifier,
        IProjectModuleModelsContainer,
        IShowingMessage,
        IMacroesLoader

    {
        private sealed partial class mf
        {
            /// <summary>
            /// The state argument is ignored, and as an async void method any failure after the
            /// await is raised on the captured context instead of being returned to a caller.
            /// </summary>
            internal async void OnStartOnlineDebug(object state)
            {
                await cuw.StartOnlineDebug(projectView);
            }
        }

        async Task OnlineDebugOnOnProgramIsNotRunning(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            // Each Register result is kept so the finally block can dispose it, which limits these
            // three handlers to the time the attach is being awaited.
            var subscriptions = new IDisposable[]
            {
                DomainEvents.Register<ProgramWasDisabledEvent>(OnProgramIsDisabled),
                DomainEvents.Register<DeviceNotAnsweredEvent>(OnDeviceNotAnswered),
                DomainEvents.Register<DeviceWasRestartedEvent>(OnDeviceWasRestarted)
            };
            try
            {
                try
                {
                    await debuggingSchemeView.AttachToDebugProgram().WithAggregatedExceptions();
                }
                catch (AggregateException ex)
                {
                    // Cancellation ends the attach quietly; any other root cause is shown with its
                    // full ToString text, stack trace included.
                    if (ex.Flatten().GetBaseException() is OperationCanceledException == false)
                        MessageBoxEx.Show(_view.Window, ex.Flatten().GetBaseException().ToString(),
                            Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error);
                }
            }
            finally
            {
                // This runs whether the attach succeeded, was cancelled or failed, so the handlers
                // do not outlive this call and the start command becomes usable again.
                foreach (var subscription in subscriptions)
                    subscription.Dispose();
                _startOnlineDebuggingContext.SetEnabled(true);
            }
        }

        async void OnDeviceNotAnsweredOnProgramIsNotRunning(DeviceNotAnsweredEvent deviceNotAnsweredEvent)
        {
            var schemeView = deviceNotAnsweredEvent.DebuggingSchemeView;
            // Debug mode is turned off before the dialog opens, so choosing Yes has to enable it
            // again from scratch.
            DisableOnlineDebugMode(schemeView);
            // The token source is handed to the presenter together with DiscoveryDevice; both it
            // and the form are disposed when the switch exits, including the early return on
            // Cancel.
            using (var cancellationTokenSource = new CancellationTokenSource())
            using (var formDevice =
                new DeviceNotAnsweredView(new DeviceNotAnsweredPresenter(new Func<CancellationToken, Task<bool>>(DiscoveryDevice), cancellationTokenSource)))

            {
                switch (formDevice.ShowDialog(_view.Window))
                {
                    // Cancel leaves debug mode disabled and shows nothing more.
                    case DialogResult.Cancel:
                        return;
                    case DialogResult.Yes:
                        try
                        {
                            await EnableOnlineDebugMode(schemeView).WithAggregatedExceptions();
                        }
                        catch (AggregateException ex)
                        {
                            // Handle swallows cancellations; any other inner exception is rethrown
                            // in a new AggregateException, which in this async void handler
                            // surfaces on the synchronization context.
                            ex.Flatten().Handle(item => item is OperationCanceledException);
                        }
                        break;
                    case DialogResult.No:
                        // No keeps debug mode off and only shows the follow-up hint; any other
                        // dialog result does nothing further.
                        MessageBoxEx.Show(_view.Window, Properties.Resources.OnlineDebug_DeviceNotAnsweredStepTwo,
                            Brand.Current.AppTitle,
                            MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                        break;
                }
            }
        }

        async Task StartOnlineDebugOnSynchronizationContext(IOnlineDebuggingSchemeView schemeView, CancellationToken token)
        {
            // Must be called on a thread that has a SynchronizationContext, because the captured
            // value is used later from a pool thread.
            var syncContext = SynchronizationContext.Current;
            // The pool task only queues the callback, so awaiting it completes once the post is
            // made, not when debugging has started; the token goes to the Run call only and is not
            // passed to StartOnlineDebug.
            await TaskEx.Run(() => syncContext.Post(async _ =>
            {
                try
                {
                    await StartOnlineDebug(schemeView).WithAggregatedExceptions();
                }
                catch (AggregateException ex)
                {
                    // The posted lambda has no awaiting caller, so every failure, cancellation
                    // included, is reported here instead.
                    MessageBoxEx.Show(_view.Window, ex.Flatten().GetBaseException().ToString(),
                        Brand.Current.AppTitle,
                        MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                }
            }, null), token).WithAggregatedExceptions();
        }
    }
}
