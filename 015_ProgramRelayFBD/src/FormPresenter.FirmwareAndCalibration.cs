/*
 * Uploads the project program to a connected relay, writes firmware to a device, and runs
 * calibration wizards on the main device or one of its extension modules. Upload and calibration
 * end the view's background device discovery before talking to the hardware and start it again
 * afterwards. Calibration first lists the main device as slot 0, then switches to each extension
 * slot in turn through the main device's switching service. Both firmware paths end in
 * WritingFirmware, with a DefaultBuildEnvironment built on this presenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using MVP;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.Calibrating;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Calibrating.PR200.Presenters;
using ProgramRelayFBD.Calibrating.PR200.Views;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.ExtensionsMethods;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Views;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GetValueBetween = ProgramRelayFBD.ExtensionsMethods.Extensions;
using ProgramRelayFBD.SettingsNamespace;
using Microsoft.Runtime.CompilerServices;

namespace ProgramRelayFBD
{
    public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands, INotifyPropertyChanged, ApplicationLayer.ISelectVariableService, IProjectSettingsFacade, IDeviceDescriptor,
        INetworkDevicesInfo, IProjectModifier, IProjectModuleModelsContainer, IShowingMessage, IMacroesLoader
    {
        /// <summary>
        /// Checks that a device is connected and that its description equals the project's before
        /// any device I/O. The program is then stored by the enumerator-style
        /// StoreProgramToDeviceAsync, which is wrapped as a Task through FromAsyncEnumerator.
        /// </summary>
        public async Task Upload(ProgramRelayFBD.Behaviors.IMessageStreamOut messageStreamOut, Jalmenex.ExternalInterfaces.Interfaces.IProgrammingController programmingController, System.Action successCallback = null)
        {
            if (programmingController == null)
            {
                throw new ArgumentNullException("programmingController");
            }

            var programmingTarget = _view.ConnectedDescription;
            // With no connected device the method reports a message and returns normally.
            // Discovery has not been stopped yet, so there is nothing to restart.
            if(programmingTarget == null)
            {
                messageStreamOut.WriteMessage(Properties.Resources.String32);
                return;
            }
            // Compares with object.Equals, so a null project description also counts as a mismatch
            // when a device is connected. The message names both devices.
            if (!object.Equals(programmingTarget, _currentDeviceDescription))
            {
                messageStreamOut.WriteMessage(string.Format(Properties.Resources.ConnectedDeviceNotEqualsProjectDevice, _currentDeviceDescription.Name, programmingTarget.Name));
                return;
            }
            // Discovery is ended before programming starts. The finally block restarts it whether
            // programming succeeds or throws, and it does not await that restart.
            await TaskExtensions.WithAggregatedExceptions(((IScanDevice)_view).EndDiscoveringDevices());
            try
            {
                await TaskExtensions.WithAggregatedExceptions(System.Threading.Tasks.Task.Factory.FromAsyncEnumerator(ae =>
                    StoreProgramToDeviceAsync(ae, messageStreamOut, programmingController, successCallback)));
            }
            finally
            {
                ((IScanDevice)_view).BeginDiscoveringDevices(null);
            }
        }

        /// <summary>
        /// Reads the device's Ver parameter and takes its major number. For example, "V2.15" loses
        /// the leading V to give "2.15", which is split at the first '.' or ',' into ["2","15"], so
        /// the major number is 2. A bare "V2" splits into one part and throws. A non-numeric major
        /// part makes Convert.ToUInt32 throw.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> InitializeFirmwareMapAsync(Device device, Jalmenex.ProgrammableRelay.DeviceDescription connectedDevice, Func<bool> promptUpdate)
        {
            if (!device.OpenAndRead(device.Ver))
            {
                throw new InvalidOperationException(Properties.Resources.DeviceVerNotDefined);
            }
            var verString = device.Ver.Value.TrimStart('V', 'v').Split(new char[] { '.', ',' }, 2);
            if (verString.Length < 2)
            {
                throw new InvalidOperationException(Properties.Resources.DeviceVerNotDefined);
            }

            ushort realDeviceVersion;
            // When a real loader version is found, the description is cloned before
            // LoaderDeviceVersion is changed, so the caller's instance is left untouched.
            if (connectedDevice.FindRealLoaderDeviceVersion(Convert.ToUInt32(verString[0]), out realDeviceVersion))
            {
                connectedDevice = connectedDevice.Clone();
                connectedDevice.LoaderDeviceVersion = realDeviceVersion;
            }

            var versionScheme = GetVersionScheme(realDeviceVersion);

            if (versionScheme == null)
            {
                throw new InvalidOperationException(Properties.Resources.String34);
            }

            // The user is asked only after a version scheme has been found. Declining returns
            // false and nothing is written.
            var allow = promptUpdate();
            if (!allow)
            {
                return false;
            }

            return await WritingFirmware(new DefaultBuildEnvironment(this), device, connectedDevice, versionScheme.Version);
        }

        /// <summary>
        /// One SelectFirmwarePresenter is shared by the device page and the module page, so both
        /// pages edit the same selection. Firmware is written only if the dialog returns OK and a
        /// device description was selected.
        /// </summary>
        public async Task<bool> SelectFirmware(Device mainDevice)
        {
            var selectFirmware = new SelectFirmwarePresenter(_mapVersions, _deviceTargets.GetAllTargetsButMacro().Select(item => item.GetDeviceDescription()), GetAllModuleDescriptions());
            var controls = new Control[]
            {
                new SelectDeviceFirmware(new SelectDeviceFirmwareViewModel(selectFirmware), mainDevice),
                new SelectModuleFirmware(new SelectModuleFirmwareViewModel(selectFirmware, mainDevice))
            };
            var form = new SelectFirmwareForm(selectFirmware, controls);
            try
            {
                if (form.ShowDialog(_view.Window) == DialogResult.OK)
                {
                    if(selectFirmware.SelectedDeviceDescription == null)
                    {
                        return false;
                    }
                    return await WritingFirmware(new DefaultBuildEnvironment(this), selectFirmware.SelectedDevice,
                        selectFirmware.SelectedDeviceDescription,
                        selectFirmware.Version);
                }
            }
            finally
            {
                // The controls and the form are disposed on every exit: cancel, no selection, a
                // finished write, or an exception from WritingFirmware.
                foreach (var control in controls)
                {
                    control.Dispose();
                }
                form.Dispose();
            }
            return false;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, and the exception rethrown at the
        /// end goes to the synchronization context, not to the caller.
        /// </summary>
        public async void SelectedDeviceForCalibrating()
        {
            if (_view.ConnectedDescription == null)
            {
                throw new InvalidOperationException(Properties.Resources.String438);
            }

            // DiscoverDevices is lazy, so ToList runs all the port and slot I/O here while the
            // wait cursor is shown.
            await ((IScanDevice)_view).EndDiscoveringDevices();
            List<(uint slotNumber, Device _device, DeviceDescription deviceDescription)> discoveredDevices;
            try
            {

                Cursor.Current = Cursors.WaitCursor;
                discoveredDevices = DiscoverDevices(text => { }).ToList();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // Devices whose calibration type is unsupported are left out. Names act as the keys
            // that later find the chosen device, so when names repeat, the first match is used.
            var titles = discoveredDevices
                .Where(item => item.deviceDescription.TypeCalibration != TypeCalibration.UnsupporedCalibrate)
                .Select(item => item.deviceDescription.Name).ToList();
            if (!titles.Any())
            {
                ShowMessage(Properties.Resources.CalibrationNotSupportedForCurrentDeviceWithModules, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
                await ((IScanDevice)_view).BeginDiscoveringDevices(null);
                return;
            }

            Device device;
            DeviceDescription connectedDescription;
            using (var view = new SelectDeviceCalibrationView(titles))
            {
                if (view.ShowDialog(_view.Window) != DialogResult.OK)
                {
                    await ((IScanDevice)_view).BeginDiscoveringDevices(null);
                    return;
                }
                var (slotNumber, _device, deviceDescription) = discoveredDevices.First(d => d.deviceDescription.Name.Equals(view.SelectedItem));
                device = _device;
                connectedDescription = deviceDescription;
            }

            // _isProgramming stays set through the wizard, the logic re-enable and the 4 second
            // wait. It is cleared only after discovery has been restarted.
            _isProgramming = true;
            Exception exception = null;
            // A wizard failure is caught and kept rather than thrown at once, so that logic is
            // still re-enabled and discovery resumed. The failure is rethrown at the end.
            try
            {
                device.TryOpenPort();
                using (var form = new WizardForm(CreateWizardPages(connectedDescription, device).ToArray(), connectedDescription))
                {
                    form.ShowDialog(_view.Window);
                }
            }
            catch (Exception error)
            {
                exception = error;
            }
            // The port is opened again after the wizard closes, then EnableLogic runs on a worker
            // thread. A failure there is only shown in a message box and does not stop the
            // cleanup.
            device.TryOpenPort();
            try
            {
                await TaskEx.Run(() =>
                {
                    device.EnableLogic(connectedDescription);
                });
            }
            catch (Exception error)
            {
                MessageBoxEx.Show(_view.Window, error.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error);
            }
            // Waits 4000 ms before discovery restarts.
            await System.Threading.Tasks.TaskEx.Delay(4000);
            await ((IScanDevice)_view).BeginDiscoveringDevices(null);
            _isProgramming = false;
            if (exception != null)
            {
                throw exception;
            }
        }

        /// <summary>
        /// As an iterator, this throws NotSupportedException for an unknown calibration type only
        /// when enumerated. Here that happens at ToArray inside the try, so the error is caught and
        /// rethrown later. Each supported type yields exactly one page. The
        /// CalibrationNotFoundUpdateFirmware type gives a selection page rather than calibration
        /// pages.
        /// </summary>
        private static IEnumerable<IWizardPage> CreateWizardPages(DeviceDescription deviceDescription, Device device)
        {
            switch (deviceDescription.TypeCalibration)
            {
                case TypeCalibration.CalibrationNotFoundUpdateFirmware:
                    yield return new PageSelect(deviceDescription, device);
                    break;
                case TypeCalibration.Calibrated:
                case TypeCalibration.CalibratingPR102_Mx4b:
                    yield return new ElementSelectionPage(new ElementSelectionPresenter(new CalibratingDataModel(deviceDescription), device), device);
                    break;
                case TypeCalibration.CalibratedBinary:
                    yield return new ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters.ElementSelectionPage(device, new ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters.ElementSelectionPresenter(deviceDescription, device, new CalibratingDataModel(deviceDescription)));
                    break;
                case TypeCalibration.CalibratedMx3:
                    yield return new ElementSelectionPage(new ProgramRelayFBD.Calibrating.PRMx3.ElementSelectionPresenter(new CalibratingDataModel(deviceDescription), device, deviceDescription.Name), device);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Lazily yields (slot, device, description) tuples. The main device comes first as slot 0,
        /// even when its Dev value matches no known target, in which case its description is null.
        /// Only then are the callback called and enumeration stopped.
        /// </summary>
        private IEnumerable<(uint slotNumber, Device _device, DeviceDescription deviceDescription)> DiscoverDevices(Action<string> deviceNotFound)
        {
            var mainDevice = _view.Device;
            var mainDev = mainDevice.Dev;
            // If the connection test fails, nothing is yielded at all.
            if (!mainDevice.OpenAndTestConnection())
            {
                yield break;
            }
            var mainDescription = _deviceTargets.GetTarget(mainDev.Value)?.GetDeviceDescription();
            yield return (0u, mainDevice, mainDescription);

            if (mainDescription == null)
            {
                deviceNotFound(mainDev.Value);
                yield break;
            }
            // Without a switching service only the main device is returned.
            var switchService = mainDevice.DetectSwitchingDeviceService(mainDescription);
            if (switchService == null)
            {
                yield break;
            }

            // Slots run from 1 to ExtensionSlotCount inclusive, so a count of 2 probes slots 1 and
            // 2, and a count of 0 probes none.
            for (uint slotNumber = 1u; slotNumber <= mainDescription.ExtensionSlotCount; slotNumber++)
            {
                var module = switchService.SwitchToDevice(slotNumber);
                var moduleDev = module.Dev;
                var moduleVer = module.Ver;
                // A module whose Dev and Ver cannot be read is skipped silently. A module with an
                // unknown Dev is reported through the callback and skipped.
                if (!module.OpenAndRead(new[] { moduleDev, moduleVer }))
                {
                    continue;
                }
                var moduleDescription = GetModuleDeviceDescription(moduleDev.Value);
                if (moduleDescription == null)
                {
                    deviceNotFound(moduleDev.Value);
                    continue;
                }
                yield return (slotNumber, module, moduleDescription);
            }
        }
    }
}
