using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using Ninject;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using DomainTemplates;
using Jalmenex.DeviceModules.Models;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.Calibrating.PR200;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Calibrating.PR200.Presenters;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.PresentationLayer;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class DeviceSettingsJobsTests
    {
        /// <summary>
        /// Change target: a PR200 project with an extension module whose status goes to a variable
        /// is moved to the SMI200, which takes no modules: the project takes the new device, the
        /// module leaves the project settings and the variable's reference to it is reported.
        /// </summary>
        [Fact]
        public void AProjectMovedToATargetWithoutModulesDropsItsModuleAndReportsTheReference()
        {
            RunInMainWindow(async (kernel, form, messages) =>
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
                var report = Assert.Single(messages);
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

        /// <summary>
        /// Builds the kernel as Program.Main does and runs the job once the main window shows; the
        /// messages the program shows meanwhile are answered and their texts collected.
        /// </summary>
        private static void RunInMainWindow(Func<IKernel, Form1, List<string>, Task> job)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using var kernel = new StandardKernel(new MainInjectModule(new[] { "-hide" }));
                    var form = kernel.Get<Form1>();
                    var messages = new List<string>();
                    using var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (_, _) =>
                    {
                        foreach (var dialog in Application.OpenForms.Cast<Form>().Where(item => item != form && item.Modal).ToList())
                        {
                            messages.Add(string.Join(" ", Controls(dialog).OfType<Label>().Select(item => item.Text)));
                            // Asked to save on closing, the test does not.
                            var answers = Controls(dialog).OfType<Button>().Select(item => item.DialogResult).ToList();
                            dialog.DialogResult = answers.Contains(DialogResult.No) ? DialogResult.No : DialogResult.OK;
                        }
                    };
                    form.Shown += async (_, _) =>
                    {
                        timer.Start();
                        try
                        {
                            await job(kernel, form, messages);
                        }
                        catch (Exception exception)
                        {
                            failure = exception;
                        }
                        finally
                        {
                            messages.Clear();
                            form.Close();
                        }
                    };
                    Application.Run(form);
                }
                catch (Exception exception)
                {
                    failure ??= exception;
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            Assert.True(thread.Join(TimeSpan.FromMinutes(3)), "the main window did not close");
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        private static IEnumerable<Control> Controls(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(item => new[] { item }.Concat(Controls(item)));
        }
    }
}
