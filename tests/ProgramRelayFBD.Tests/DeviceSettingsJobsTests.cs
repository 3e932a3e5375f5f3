using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DomainTemplates;
using Jalmenex.DeviceModules.Models;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Nevron.UI.WinForm.Controls;
using Ninject;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.Calibrating.PR200;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Calibrating.PR200.Presenters;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.InfrastructureLayer.Details.DeviceSettings;
using ProgramRelayFBD.PresentationLayer;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class DeviceSettingsJobsTests
    {
        /// <summary>
        /// Device settings: an extension module added in the settings of the project's PR200, as
        /// the menu opens them, joins the project in the first slot. Its inputs and outputs come
        /// from the input and output plug-ins, which the program does not ship: their absence is
        /// what the menu's handler reports.
        /// </summary>
        [Fact]
        public void AModuleAddedInTheDeviceSettingsJoinsTheProject()
        {
            MainWindow.Run(async (kernel, form) =>
            {
                await MainWindow.NewProjectAsync(kernel, form);
                var settings = kernel.Get<IProjectSettingsModelRepository>();
                // The node of the LoRa interface shows a WPF view, which cannot load under Mono.
                foreach (var lora in settings.GetAll().Where(item => item.GetType().Name == "InterfaceLoraModel").ToList())
                    settings.Remove(lora);

                var error = Record.Exception(() => new ShowDeviceSettingsCommand(form).Execute());

                Assert.True(error is System.IO.IOException || error is TypeLoadException, error?.ToString());
                var module = Assert.Single(settings.GetDeviceExtensionModels());
                Assert.Equal("prm-24.2", module.HardwareDev);
                Assert.Equal(0u, module.SlotNumber);
                Assert.Empty(MainWindow.Messages);
            }, onDialog: dialog =>
            {
                if (dialog is not DeviceSettingsView)
                    return false;
                // The tree fills once the view has loaded.
                var modules = MainWindow.Controls(dialog).OfType<NTreeViewEx>().Single().Nodes.OfType<TreeNodeEx>()
                    .SingleOrDefault(node => node.Text == Properties.Resources.ExtensionModules);
                if (modules != null)
                {
                    modules.ContextCommands.Single().Commands.Single(command => command.Properties.Text == "PRM-24.2").PerformClick();
                    dialog.Close();
                }
                return true;
            });
        }

        /// <summary>
        /// Change target: a PR200 project with an extension module whose status goes to a variable
        /// is moved to the SMI200, which takes no modules: the project takes the new device, the
        /// module leaves the project settings and the variable's reference to it is reported.
        /// </summary>
        [Fact]
        public void AProjectMovedToATargetWithoutModulesDropsItsModuleAndReportsTheReference()
        {
            MainWindow.Run(async (kernel, form) =>
            {
                var targets = kernel.Get<IDeviceTargetRepository>();
                Assert.True(await form.CreateNewProjectAsync(targets.GetByDevValue("pr200.24.5").GetDeviceDescription()));
                var project = form.GetProjectDocument();
                var settings = kernel.Get<IProjectSettingsModelRepository>();
                // The module comes in as a saved project brings it: its status variable is linked
                // back when the model is restored.
                var variable = new VariableInfo(VariableType.Boolean) { NameVariable = "ModuleState" };
                project.AddVariableDescriptor(variable);
                DeviceModuleModel module;
                using (DomainEvents.RegisterHandler<ReferenceToVariableDiscoveredEvent>(ev =>
                           RestoreReferenceToVariableCommand.FromExtensionModules(ev).Execute(project.ManagerInfoVariables)))
                {
                    module = DeviceModuleModel.FromSnapshot(new DeviceModuleModelSnapshot(Guid.NewGuid(), "prm-24.2", 0, null, null, "PRM-24.2", variable.UniqueId));
                }
                settings.Add(module);

                SetField(form.Presenter, "_selectDeviceService", new PickedDevice(targets.GetByDevValue("smi200").GetDeviceDescription()));
                await form.Presenter.ChangeTargetPlatform();

                Assert.Equal("smi200", form.GetProjectDocument().DeviceDescription.Dev);
                Assert.Empty(settings.GetDeviceExtensionModels());
                var report = Assert.Single(MainWindow.Messages);
                Assert.Contains("PRM-24.2 / 1", report);
            });
        }

        /// <summary>
        /// Calibration of a PR200's analog inputs: a reference beyond the range of the sensor type
        /// is refused and leaves the points as they were.
        /// </summary>
        [Fact]
        public void TheInputsCalibrationRefusesAReferenceOutOfTheSensorRange()
        {
            var (inputs, presenter) = CreateInputsCalibration();
            presenter.Channels = new[] { 0 };
            presenter.MaxSignal = "10.5";

            presenter.Apply();

            Assert.NotNull(presenter.Error);
            Assert.Equal(10, inputs.Signals.Max);
            presenter.MaxSignal = "9.5";
            presenter.Apply();
            Assert.Null(presenter.Error);
            Assert.Equal(9.5, inputs.Signals.Max);
        }

        /// <summary>
        /// The raw values of a channel measured at the three points give the line that the input's
        /// coefficients are written as.
        /// </summary>
        [Fact]
        public void TheInputsCalibrationWritesTheCoefficientsOfTheMeasuredLine()
        {
            var (inputs, _) = CreateInputsCalibration();
            var manager = new PrmInputsCalibrationManager(inputs, inputs.Settings, 2);
            var device = new RecordingParameters();
            foreach (var (point, raw) in new[] { (MeasurementPointType.Minimum, 100f), (MeasurementPointType.Middle, 600f), (MeasurementPointType.Maximum, 1100f) })
            {
                device.RawValue = raw;
                manager.Measure(device, point);
            }

            manager.WriteCoefficients(device);

            Assert.Equal(new[] { "in.k[2]=0.01", "in.b[2]=-1" }, device.Written);
        }

        private static (AnalogInputsModel, AnalogInputsPresenter) CreateInputsCalibration()
        {
            var description = new DeviceDescription { AnalogueInputCount = 4 };
            var data = new CalibratingDataModel(description);
            var settings = new AnalogInputsSettings(description.GetAnalogInputCount());
            var inputs = new AnalogInputsModel(data, settings);
            return (inputs, new AnalogInputsPresenter(inputs, data, settings));
        }

        /// <summary>
        /// A device that answers each read with the raw value set and keeps what is written.
        /// </summary>
        private sealed class RecordingParameters : DomainLayer.Interfaces.IParametersCommunication
        {
            public float RawValue { get; set; }

            public List<string> Written { get; } = new List<string>();

            public bool OpenAndRead(Parameter p)
            {
                p.Value = RawValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }

            public bool OpenAndWrite(Parameter p)
            {
                Written.Add($"{p}={Math.Round(double.Parse(p.Value, System.Globalization.CultureInfo.InvariantCulture), 6).ToString(System.Globalization.CultureInfo.InvariantCulture)}");
                return true;
            }

            public bool OpenAndRead(IEnumerable<Parameter> parameters) => parameters.All(OpenAndRead);

            public IEnumerable<bool> OpenAndWrite(IEnumerable<Parameter> parameters) => parameters.Select(OpenAndWrite).ToList();

            public bool ReadParameter(Parameter p) => OpenAndRead(p);

            public bool ResetParameter(Parameter p) => OpenAndRead(p);

            public bool WriteParameter(Parameter p) => OpenAndWrite(p);
        }

        /// <summary>
        /// The device that the user picks in the WPF selection window, which cannot show under Mono.
        /// </summary>
        private sealed class PickedDevice : ISelectDeviceService
        {
            private readonly DeviceDescription _device;

            public PickedDevice(DeviceDescription device) => _device = device;

            public DeviceDescription AmongAllDevices(DeviceDescription selectedDevice) => _device;

            public DeviceDescription ByDeviceFamily(DeviceDescription deviceDescription, DeviceDescription connectedDevice) => _device;
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
