using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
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
            // The relay is disposed when the test method returns, after MainWindow.Run has
            // finished the job.
            using var relay = StartRelay();
            MainWindow.Run(async (_, form) =>
            {
                // Only the device's address, port and connection type change here; the discovery
                // the window is already running is expected to notice them.
                PointAt(form.Device, relay.Port);

                Assert.True(await MainWindow.Until(() => form.ConnectedDescription != null), "the relay was not found");
                // The DEV value is compared in lower case, though StartRelay passes the name as
                // "PR200-24.2".
                Assert.Equal("pr200-24.2", form.ConnectedDescription.Dev);
                // "42" is the serial number that StartRelay hands to the relay.
                Assert.Equal("42", form.Device.SerialNumber);
            });
        }

        /// <summary>
        /// The relay on Ethernet whose process was paused is reported not found, and is found again
        /// once it goes on and answers the requests that waited for it.
        /// </summary>
        [Fact]
        public void RelayOnEthernetIsFoundAgainAfterAPause()
        {
            // The port is chosen up front because the relay process receives it on its command
            // line.
            var port = FreePort();
            // Output is redirected so the test can wait for the process's first line, and the
            // shell is bypassed so that relay.Id is the relay's own process.
            using var relay = Process.Start(new ProcessStartInfo("mono", $"RelayStandIn.exe {port} PR200-24.2 2.1.7 42")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            });
            // Blocks until the relay prints its first line, so the window never starts looking
            // before the process is there.
            relay.StandardOutput.ReadLine();
            try
            {
                MainWindow.Run(async (_, form) =>
                {
                    PointAt(form.Device, port);
                    Assert.True(await MainWindow.Until(() => form.ConnectedDescription != null), "the relay was not found");
                    // SIGSTOP freezes the process but keeps its socket open, so requests go
                    // unanswered instead of being refused.
                    Process.Start("kill", $"-STOP {relay.Id}").WaitForExit();
                    Assert.True(await MainWindow.Until(() => form.StatusPanelNameDevice.Text == Resources.DeviceNotFound), "the paused relay is still shown");
                    // SIGCONT resumes the process, and it then answers the requests that waited
                    // while it was frozen.
                    Process.Start("kill", $"-CONT {relay.Id}").WaitForExit();
                    Assert.True(await MainWindow.Until(() => form.ConnectedDescription != null), "the relay was not found again");
                });
            }
            finally
            {
                // Disposing a Process does not end it, so the relay is killed here even when an
                // assertion inside Run has thrown.
                relay.Kill();
            }
        }

        [Fact]
        public void InformationOfTheConnectedRelayIsRead()
        {
            using var relay = StartRelay();
            MainWindow.Run(async (kernel, form) =>
            {
                // The project is created for the same DEV value that the relay reports.
                Assert.True(await form.CreateNewProjectAsync(kernel.Get<IDeviceTargetRepository>().GetByDevValue("pr200-24.2").GetDeviceDescription()));
                PointAt(form.Device, relay.Port);
                Assert.True(await MainWindow.Until(() => form.ConnectedDescription != null), "the relay was not found");

                var lines = await ReadInformation(form);

                // Each information line carries a label in front of the value, so only its ending
                // is compared.
                Assert.Contains(lines, item => item.EndsWith(" PR200-24.2"));
                Assert.Contains(lines, item => item.EndsWith(" 2.1.7"));
            });
        }

        /// <summary>
        /// Information of a relay whose description comes in a device packet: its name, version and
        /// serial number, which the program reads through the packet's containers.
        /// </summary>
        [Fact]
        public void InformationOfAPacketRelayIsRead()
        {
            // RunWithRelay3 starts a RELAY-3 relay with version 1.0.4 and serial 44 and finds it
            // on Ethernet before this job runs.
            DeviceSettingsJobsTests.RunWithRelay3(async (form, _) =>
            {
                var lines = await ReadInformation(form);

                // Exactly three lines are expected, in order: name, version and serial number.
                Assert.Equal(3, lines.Count);
                Assert.EndsWith(" RELAY-3", lines[0]);
                Assert.EndsWith(" 1.0.4", lines[1]);
                Assert.EndsWith(" 44", lines[2]);
            });
        }

        [Fact]
        public void RelayThatDoesNotAnswerIsReported()
        {
            MainWindow.Run(async (_, form) =>
            {
                // FreePort stops its listener before returning, so the port it gives has nothing
                // listening on it.
                PointAt(form.Device, FreePort());
                // Discovery is stopped and begun once more; the new polling task is kept but never
                // awaited.
                await form.Presenter.EndDiscoveringDevices();
                var polling = form.Presenter.BeginDiscoveringDevices();

                List<string> lines = null;
                // The information is read inside the callback by blocking on Result.
                await form.Presenter.ShowDeviceInformation(form.ConnectedDescription, form.Device,
                    presenter => lines = presenter.GetDeviceInformation().Result.ToList());

                // With nothing answering, discovery leaves no connected description.
                Assert.Null(form.ConnectedDescription);
                Assert.Equal(Resources.DeviceNotFound, form.StatusPanelNameDevice.Text);
                // The information window then holds one line, the not-found text.
                Assert.Equal(new[] { Resources.DeviceNotFound }, lines);
            });
        }

        /// <summary>
        /// A relay whose port cannot be opened while it reboots is tried again a second later, not
        /// at once.
        /// </summary>
        [Fact]
        public void RebootWaitGivesTheRelayASecondBetweenFailedAttempts()
        {
            // A port name that cannot be opened makes every attempt fail.
            var device = new Device { PortName = "/dev/no-such-port" };
            var watch = Stopwatch.StartNew();

            Assert.False(new Behaviors.RebootDeviceStrategy().WaitingReboot(device, 1, null));
            // Two one-second waits add up to 2000 ms; the bound is set 100 ms lower than that.
            Assert.True(watch.ElapsedMilliseconds >= 1900, $"the attempts took {watch.ElapsedMilliseconds} ms");
        }

        /// <summary>
        /// Device → port settings offer the speeds in bits per second.
        /// </summary>
        [Fact]
        public void PortSettingsShowTheSpeedsInBitsPerSecond()
        {
            string[] speeds = null;
            MainWindow.Run((_, form) =>
            {
                // A WinForms timer ticks on the UI thread, inside the modal loop of the dialog
                // that ShowPortSettings opens, so the tick handler can reach that dialog while the
                // call below is still blocked.
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (_, _) =>
                {
                    var settings = Application.OpenForms.OfType<SettingSerialPort>().FirstOrDefault();
                    // Ticks that come before the dialog has opened do nothing.
                    if (settings == null)
                        return;
                    // The timer is stopped first, so the dialog is handled only once.
                    timer.Stop();
                    // The speed box is the only drop-down-list combo box in the dialog.
                    var box = MainWindow.Controls(settings).OfType<ComboBox>().Single(item => item.DropDownStyle == ComboBoxStyle.DropDownList);
                    speeds = box.Items.Cast<object>().Select(box.GetItemText).ToArray();
                    // Setting DialogResult closes the modal dialog, and ShowPortSettings then
                    // returns.
                    settings.DialogResult = DialogResult.Cancel;
                };
                timer.Start();
                form.Presenter.ShowPortSettings(form.Device, form);
                timer.Dispose();
                return Task.CompletedTask;
            });
            // The last speed offered is 115200, written as a plain number of bits per second.
            Assert.Equal("115200", speeds.Last());
        }

        [Fact]
        public void PortSettingsPointTheProgramAtTheRelay()
        {
            using var relay = StartRelay();
            MainWindow.Run(async (_, form) =>
            {
                // Starting from the serial port makes the dialog switch the connection to Ethernet
                // itself.
                form.Device.ConnectionType = ConnectionType.SerialPort;
                // The TCP port is set beforehand, because the dialog is given only the IP address
                // here.
                form.Device.TcpPort = (ushort)relay.Port;
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (_, _) =>
                {
                    var settings = Application.OpenForms.OfType<SettingSerialPort>().FirstOrDefault();
                    if (settings == null)
                        return;
                    timer.Stop();
                    // The radio button and the text box are searched two levels deep: among the
                    // children of the dialog's direct children.
                    var controls = settings.Controls.Cast<Control>().SelectMany(item => item.Controls.Cast<Control>()).ToList();
                    controls.OfType<RadioButton>().Single(item => item.Text == "Ethernet").Checked = true;
                    controls.OfType<TextBox>().Single().Text = "127.0.0.1";
                    ((Button)settings.AcceptButton).PerformClick();
                };
                timer.Start();

                // Clicking the accept button inside the tick makes ShowPortSettings return OK.
                Assert.Equal(DialogResult.OK, form.Presenter.ShowPortSettings(form.Device, form));
                timer.Dispose();

                Assert.Equal(ConnectionType.Ethernet, form.Device.ConnectionType);
                Assert.Equal("127.0.0.1", form.Device.IpAddress);
                Assert.True(await MainWindow.Until(() => form.ConnectedDescription != null), "the relay was not found");
            });
        }

        /// <summary>
        /// Device → Write program to the relay on Ethernet: the loader's frames on their own TCP
        /// connection put the compiled scheme into the relay, whose online debugging then shows the
        /// value that the relay reports.
        /// </summary>
        [Fact]
        public void ProgramWrittenOverEthernetIsDebuggedOnline()
        {
            // The relay reports version 2.0, which matches the firmware that is installed.
            using var relay = StartRelay("2.0");
            using var firmware = SerialJobsTests.InstallFirmware("2.0");
            MainWindow.Run(async (kernel, form) =>
            {
                // The program is written through the relay's loader, with its frames travelling on
                // their own TCP connection.
                var output = await SerialJobsTests.WriteProgramAsync(kernel, form, device => PointAt(device, relay.Port), relay.Loader);
                var view = (DrawingView)form.GetProjectDocument().GetMainView();
                var debugging = await SerialJobsTests.DebugOnlineAsync(form, view, relay.OnlineDebug, output);
                form.Presenter.DisableOnlineDebugMode(view);
                // Debugging has been turned off, so the test waits at most ten seconds for that
                // task to end.
                await Task.WhenAny(debugging, Task.Delay(10000));
            });
        }

        /// <summary>
        /// Device → Write firmware, answered yes, to the relay on Ethernet: the firmware beside the
        /// program reaches the relay's loader, and the relay then reports its version.
        /// </summary>
        [Fact]
        public void FirmwareIsWrittenOverEthernet()
        {
            // The relay reports 1.9 while the installed firmware is 2.0, so there is a newer
            // firmware to write.
            using var relay = StartRelay("1.9");
            using var firmware = SerialJobsTests.InstallFirmware("2.0");
            // The set makes sure each dialog is answered Yes only once.
            var asked = new HashSet<Form>();
            MainWindow.Run(async (kernel, form) =>
            {
                await SerialJobsTests.FindRelayAsync(kernel, form, device => PointAt(device, relay.Port));
                await SerialJobsTests.Menu(form, "menuWriteFirmware");
                // On failure, the assertion message lists every message the window showed.
                Assert.True(await MainWindow.Until(() => MainWindow.Messages.Any(item => item.Contains(Resources.String461))),
                    "the firmware was not written: " + string.Join(" | ", MainWindow.Messages));
            }, onDialog: dialog =>
            {
                // Only dialogs that have a Yes button and have not been answered before are
                // handled; any other returns false.
                if (!MainWindow.Controls(dialog).OfType<Button>().Any(item => item.DialogResult == DialogResult.Yes) || !asked.Add(dialog))
                    return false;
                dialog.DialogResult = DialogResult.Yes;
                return true;
            });

            // The loader's VER parameter shows that the relay now reports the firmware that was
            // written.
            Assert.Equal("2.0", relay.Loader.GetParameter("VER"));
        }

        /// <summary>
        /// Device → clock of the relay on Ethernet: a correction that is not a number is reported
        /// as not written.
        /// </summary>
        [Fact]
        public void AClockCorrectionThatIsNotANumberIsReported()
        {
            using var relay = StartRelay();
            // The flag separates the first time the clock dialog is seen, when the typing and
            // clicking happen, from later times.
            var clicked = false;
            MainWindow.Run(async (kernel, form) =>
            {
                await MainWindow.NewProjectAsync(kernel, form, "pr200-24.2");
                await FindRelay(form, relay, "pr200-24.2");
                await SerialJobsTests.Menu(form, "menuReadWriteTime");
            }, onDialog: dialog =>
            {
                // Dialogs other than the clock window are handled by the default handling.
                if (dialog is not DateTimeForm)
                    return false;
                // Once the click has been made and a message has appeared, the clock window is
                // cancelled.
                if (clicked && MainWindow.Messages.Any())
                    dialog.DialogResult = DialogResult.Cancel;
                else if (!clicked)
                {
                    // Clicked from the window's loop, as the mouse does, so that the box it shows is answered.
                    DeviceSettingsJobsTests.Find(dialog, "textCorrection").Text = "abc";
                    dialog.BeginInvoke(new Action(((Button)DeviceSettingsJobsTests.Find(dialog, "nButton3")).PerformClick));
                    clicked = true;
                }
                return true;
            });
            // Exactly one message must be shown, and it must contain the not-written text.
            Assert.Contains(Resources.String418, Assert.Single(MainWindow.Messages));
        }

        /// <summary>
        /// The lines of Device → Information, read as its window reads them.
        /// </summary>
        private static async Task<List<string>> ReadInformation(Form1 form)
        {
            // The lines stay null if ShowDeviceInformation never calls the callback.
            List<string> lines = null;
            await form.Presenter.ShowDeviceInformation(form.ConnectedDescription, form.Device, presenter =>
            {
                // As the modal window of the information does, the window's messages run while it reads.
                var reading = presenter.GetDeviceInformation();
                // Pumping messages until the read finishes keeps the UI thread running, while the
                // window's own modal loop would otherwise be doing that.
                while (!reading.IsCompleted)
                    Application.DoEvents();
                lines = reading.Result.ToList();
            });
            return lines;
        }

        /// <summary>
        /// The program pointed at the relay has found it as the device of that DEV value, and stops
        /// looking for devices.
        /// </summary>
        internal static async Task FindRelay(Form1 form, ModbusTcpRelay relay, string dev)
        {
            PointAt(form.Device, relay.Port);
            // The condition waits for this DEV value in particular, not for any device at all.
            Assert.True(await MainWindow.Until(() => form.ConnectedDescription?.Dev == dev), "the relay was not found");
            // Callers then drive the relay without discovery's requests running alongside theirs.
            await form.Presenter.EndDiscoveringDevices();
        }

        /// <summary>
        /// Port 0 is passed to the relay, and callers read the port it actually uses from
        /// relay.Port.
        /// </summary>
        private static ModbusTcpRelay StartRelay(string version = "2.1.7")
        {
            var relay = new ModbusTcpRelay(0, "PR200-24.2", version, "42");
            relay.Start();
            return relay;
        }

        /// <summary>
        /// The TCP port is narrowed to ushort, so only values from 0 to 65535 keep their meaning.
        /// </summary>
        private static void PointAt(Device device, int port)
        {
            device.IpAddress = "127.0.0.1";
            device.TcpPort = (ushort)port;
            device.ConnectionType = ConnectionType.Ethernet;
        }

        /// <summary>
        /// Binding to port 0 lets the system choose an unused loopback port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped, so the port is free again for whoever uses it next.
            listener.Stop();
            return port;
        }
    }
}
