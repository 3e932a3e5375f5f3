using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ionic.Zip;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Containers;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Ninject;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;
using RelayStandIn;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// The device jobs of the main window against the relay stand-in on 127.0.0.1.
    /// </summary>
    public class DeviceJobsTests
    {
        [Fact]
        public void DiscoveryFindsTheRelayOnEthernet()
        {
            using var relay = StartRelay();
            MainWindow.Run(async (_, form) =>
            {
                PointAt(form.Device, relay.Port);

                Assert.True(await MainWindow.Until(() => form.ConnectedDescription != null), "the relay was not found");
                Assert.Equal("pr200-24.2", form.ConnectedDescription.Dev);
                Assert.Equal("42", form.Device.SerialNumber);
            });
        }

        [Fact]
        public void InformationOfTheConnectedRelayIsRead()
        {
            using var relay = StartRelay();
            MainWindow.Run(async (kernel, form) =>
            {
                Assert.True(await form.CreateNewProjectAsync(kernel.Get<IDeviceTargetRepository>().GetByDevValue("pr200-24.2").GetDeviceDescription()));
                PointAt(form.Device, relay.Port);
                Assert.True(await MainWindow.Until(() => form.ConnectedDescription != null), "the relay was not found");

                List<string> lines = null;
                await form.Presenter.ShowDeviceInformation(form.ConnectedDescription, form.Device, presenter =>
                {
                    // As the modal window of the information does, the window's messages run while it reads.
                    var reading = presenter.GetDeviceInformation();
                    while (!reading.IsCompleted)
                        Application.DoEvents();
                    lines = reading.Result.ToList();
                });

                Assert.Contains(lines, item => item.EndsWith(" PR200-24.2"));
                Assert.Contains(lines, item => item.EndsWith(" 2.1.7"));
            });
        }

        [Fact]
        public void RelayThatDoesNotAnswerIsReported()
        {
            MainWindow.Run(async (_, form) =>
            {
                PointAt(form.Device, FreePort());
                await form.Presenter.EndDiscoveringDevices();
                var polling = form.Presenter.BeginDiscoveringDevices();

                List<string> lines = null;
                await form.Presenter.ShowDeviceInformation(form.ConnectedDescription, form.Device,
                    presenter => lines = presenter.GetDeviceInformation().Result.ToList());

                Assert.Null(form.ConnectedDescription);
                Assert.Equal(Resources.DeviceNotFound, form.StatusPanelNameDevice.Text);
                Assert.Equal(new[] { Resources.DeviceNotFound }, lines);
            });
        }

        [Fact]
        public void PortSettingsPointTheProgramAtTheRelay()
        {
            using var relay = StartRelay();
            MainWindow.Run(async (_, form) =>
            {
                form.Device.ConnectionType = ConnectionType.SerialPort;
                form.Device.TcpPort = (ushort)relay.Port;
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (_, _) =>
                {
                    var settings = Application.OpenForms.OfType<SettingSerialPort>().FirstOrDefault();
                    if (settings == null)
                        return;
                    timer.Stop();
                    var controls = settings.Controls.Cast<Control>().SelectMany(item => item.Controls.Cast<Control>()).ToList();
                    controls.OfType<RadioButton>().Single(item => item.Text == "Ethernet").Checked = true;
                    controls.OfType<TextBox>().Single().Text = "127.0.0.1";
                    ((Button)settings.AcceptButton).PerformClick();
                };
                timer.Start();

                Assert.Equal(DialogResult.OK, form.Presenter.ShowPortSettings(form.Device, form));
                timer.Dispose();

                Assert.Equal(ConnectionType.Ethernet, form.Device.ConnectionType);
                Assert.Equal("127.0.0.1", form.Device.IpAddress);
                Assert.True(await MainWindow.Until(() => form.ConnectedDescription != null), "the relay was not found");
            });
        }

        /// <summary>
        /// The password screen, the plug-in that DeviceContainerComponentsProvider composes from the
        /// InputOutputModules folder with the program's password host: a password set there reaches
        /// the relay, a wrong old one is refused as the program checks it, the right one changes it.
        /// </summary>
        [Fact]
        public void PasswordIsSetOnTheRelayAndAWrongOneRefused()
        {
            using var relay = StartRelay();
            MainWindow.Run(async (kernel, form) =>
            {
                var description = kernel.Get<IDeviceTargetRepository>().GetByDevValue("pr200-24.2").GetDeviceDescription();
                var screen = await ShowPlugin<IPasswordConteinerHost>(form, relay, "pr200-24.2", "PasswordView", new PasswordContainerHost(description, form.Device,
                    form.Presenter.CreateCheckDevicePasswordService(), form.Presenter));
                Assert.True(await MainWindow.Until(() => Find(screen, "NewPasswordBox") != null), "the screen did not learn that the relay has no password");

                Find(screen, "NewPasswordBox").Text = Find(screen, "ConfirmPasswordBox").Text = "1234";
                ((Button)Find(screen, "WriteButton")).PerformClick();
                Assert.True(await MainWindow.Until(() => Settled() && relay.Password == "1234" && Find(screen, "OldPasswordBox") != null), "the password did not reach the relay");

                Find(screen, "OldPasswordBox").Text = "0000";
                Find(screen, "NewPasswordBox").Text = Find(screen, "ConfirmPasswordBox").Text = "5678";
                var messages = MainWindow.Messages.Count;
                ((Button)Find(screen, "ChangeButton")).PerformClick();
                Assert.True(await MainWindow.Until(() => Settled() && MainWindow.Messages.Count > messages), "a wrong old password was not reported");
                Assert.Equal("1234", relay.Password);

                // The button takes the focus as the mouse gives it: under Mono a window whose focused box
                // the next screen disposes stops.
                Find(screen, "OldPasswordBox").Text = "1234";
                Find(screen, "ChangeButton").Focus();
                ((Button)Find(screen, "ChangeButton")).PerformClick();
                Assert.True(await MainWindow.Until(() => Settled() && relay.Password == "5678"), "the right old password did not change it");
            });
        }

        /// <summary>
        /// The clock screen for a relay whose description comes in a device packet installed for
        /// the user, the only source of devices with containers of version 2, whose clock the
        /// program reads through the registers of container 30 in the packet's files.
        /// </summary>
        [Fact]
        public void ClockOfTheRelayIsReadAndSet()
        {
            using var relay = new ModbusTcpRelay(0, "RELAY-2", "1.0.0", "43");
            relay.Start();
            var family = new ContainersVer2System { BaseDirectory = "relay-2", UtilsPacketVersion = "1.0.0" };
            family.ContainerDescriptions.Add(new ContainerDescription { Id = 30, Name = "Clock", DetailDescriptorFileName = "clock.dsc" });
            using (MainWindow.InstallPacket(new DeviceDescription { Name = "RELAY-2", Dev = "relay-2", CanSetTime = true, DeviceFamily = family },
                ("Device/relay-2/clock.dsc", string.Concat(new[]
                {
                    ("223744", ModbusTcpRelay.ClockRegister), ("222720", ModbusTcpRelay.ClockWriteRegister),
                    ("222976", ModbusTcpRelay.ClockZoneRegister), ("223232", ModbusTcpRelay.ClockTriggerRegister)
                }.Select(item => $"[DESCRIPTOR {item.Item1}]\r\nM0x03={item.Item2}\r\nM0x0d={item.Item1}\r\n[/DESCRIPTOR]\r\n")))))
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    var target = kernel.Get<IDeviceTargetRepository>().GetByDevValue("relay-2");
                    target.Deploy();
                    var screen = await ShowPlugin<IDateTimeContainerHost>(form, relay, "relay-2", "RealTimeClockView", new DateTimeContainerHost(form.Presenter, form.Device,
                        new TimeContainerFactory(target.GetDeviceDescription(), kernel.Get<IDescriptionItemRepository>())));
                    Assert.Equal(2, form.ConnectedDescription.DeviceFamily.VersionContainers);
                    var date = (DateTimePicker)Find(screen, "datePicker");
                    var time = (DateTimePicker)Find(screen, "timePicker");
                    var zones = (ComboBox)Find(screen, "nComboBoxTimeZones");

                    zones.SelectedItem = TimeZoneInfo.GetSystemTimeZones().Single(item => item.Id == "Europe/Istanbul");
                    date.Value = time.Value = new DateTime(2030, 5, 6, 7, 8, 9);
                    ((Button)Find(screen, "nButtonWrite")).PerformClick();
                    Assert.True(await MainWindow.Until(() => relay.ClockZoneMinutes == 180), "the time zone did not reach the relay");
                    Assert.InRange(relay.ClockTime, new DateTime(2030, 5, 6, 7, 8, 9), new DateTime(2030, 5, 6, 7, 8, 39));

                    // Back to the computer's clock and zone, then read the relay's.
                    ((CheckBox)Find(screen, "nCheckBoxDateTimeSync")).Checked = ((CheckBox)Find(screen, "nCheckBoxTimeZoneSync")).Checked = true;
                    ((Button)Find(screen, "nButtonRead")).PerformClick();
                    Assert.True(await MainWindow.Until(() => date.Value.Year == 2030), "the clock was not read");
                    Assert.InRange(date.Value.Date.Add(time.Value.TimeOfDay), relay.ClockTime.AddSeconds(-5), relay.ClockTime.AddSeconds(5));
                    Assert.Equal(TimeSpan.FromHours(3), ((TimeZoneInfo)zones.SelectedItem).BaseUtcOffset);
                    target.CleanupDeployment();
                });
            }
        }

        /// <summary>
        /// The plug-in of that name composed by MEF from the program's InputOutputModules folder (and
        /// no copy beside the program) with the program's host, as DeviceContainerComponentsProvider
        /// does, its screen shown for the relay that the program has found.
        /// </summary>
        private static async Task<Control> ShowPlugin<THost>(Form1 form, ModbusTcpRelay relay, string dev, string name, THost host) where THost : IModuleHost
        {
            PointAt(form.Device, relay.Port);
            Assert.True(await MainWindow.Until(() => form.ConnectedDescription?.Dev == dev), "the relay was not found");
            await form.Presenter.EndDiscoveringDevices();
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PasswordModule.dll")));
            using var container = new CompositionContainer(new DirectoryCatalog(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InputOutputModules")));
            container.ComposeExportedValue(host);
            var module = container.GetExports<IModule, IDictionary<string, object>>().Single(item => (string)item.Metadata["ModuleName"] == name).Value;
            var screen = ((IModelFactory)module).CreateModel(new DeviceInstanceInfo(Guid.NewGuid(), -1)).CreateNodeContainer(host).Content;
            var window = new Form { Size = new System.Drawing.Size(640, 480) };
            window.Controls.Add(screen);
            window.Show(form);
            form.FormClosed += (_, _) => window.Dispose();
            return screen;
        }

        /// <summary>
        /// No box of the program is open.
        /// </summary>
        private static bool Settled()
        {
            return !Application.OpenForms.Cast<Form>().Any(item => item.Modal);
        }

        private static Control Find(Control screen, string name)
        {
            return MainWindow.Controls(screen).FirstOrDefault(item => item.Name == name);
        }

        private static ModbusTcpRelay StartRelay()
        {
            var relay = new ModbusTcpRelay(0, "PR200-24.2", "2.1.7", "42");
            relay.Start();
            return relay;
        }

        private static void PointAt(Device device, int port)
        {
            device.IpAddress = "127.0.0.1";
            device.TcpPort = (ushort)port;
            device.ConnectionType = ConnectionType.Ethernet;
        }

        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
