using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Containers;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer;
using RelayStandIn;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// Write program and Write firmware of a relay of containers version 2 (a device packet) on
    /// Ethernet, the relay stand-in.
    /// </summary>
    public class PacketRelayJobsTests
    {
        /// <summary>
        /// Device → Write program: I1 wired to Q1 is compiled with the packet's link file and
        /// containers, built by its program builder and written into the relay (file 0xFFF0); online
        /// debugging then shows the value that the relay reports at Q1's input.
        /// </summary>
        [Fact]
        public void ProgramIsWrittenAndDebuggedOnline()
        {
            using var relay = new ModbusTcpRelay(0, "RELAY-P", "4.2.19", "45");
            relay.Start();
            using (InstallRelayPacket())
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    MainWindow.JoinStModule(kernel);
                    var document = await MainWindow.NewProjectAsync(kernel, form, "relay-p");
                    await DeviceJobsTests.FindRelay(form, relay, "relay-p");
                    form.WindowState = FormWindowState.Maximized;
                    var input = document.ActiveLayer.Nodes.OfType<ElementInput>().First();
                    var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                    output.Translate(input.Bounds.Right + 100 - output.Bounds.Left, input.Bounds.Top - output.Bounds.Top);
                    document.Connect(input.PortConnections.First(port => port.TypePort == PortType.Output),
                        output.PortConnections.First(port => port.TypePort == PortType.Input), Connector.Factory);

                    await SerialJobsTests.Menu(form, "menuCompiler");
                    Assert.True(await MainWindow.Until(() => relay.OnlineDebug.Program != null && form.Presenter.IsProgramming == false),
                        "the program was not written: " + string.Join(" | ", MainWindow.Messages));
                    var asked = relay.NameReads;
                    Assert.True(await MainWindow.Until(() => relay.NameReads > asked), "the poll did not start again");
                    var view = (DrawingView)document.GetMainView();
                    var debugging = await SerialJobsTests.DebugOnlineAsync(form, view, relay.OnlineDebug, output);
                    form.Presenter.DisableOnlineDebugMode(view);
                    await Task.WhenAny(debugging, Task.Delay(10000));
                });
            }
        }

        /// <summary>
        /// Device → Write program of a relay whose master polls two slave devices added in the
        /// master's node of the settings: each of their variables is compiled into a node of its own
        /// of the master Modbus container and the program is written.
        /// </summary>
        [Fact]
        public void ProgramWithAVariableOfASlaveDeviceIsWritten()
        {
            using var relay = new ModbusTcpRelay(0, "RELAY-P", "4.2.19", "45");
            relay.Start();
            using (InstallRelayPacket())
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    MainWindow.JoinStModule(kernel);
                    await MainWindow.NewProjectAsync(kernel, form, "relay-p");
                    await DeviceJobsTests.FindRelay(form, relay, "relay-p");
                    await DeviceSettingsJobsTests.InSettings(form, settings =>
                    {
                        var screen = DeviceSettingsJobsTests.Select(settings, "Мастер Modbus");
                        // Two devices, each with a bit and a value of two registers.
                        foreach (var (address, bit, bitFunction, register) in new[] { (5, 17, "OxO2", 300), (6, 12, "OxO5", 200) })
                        {
                            ((NumericUpDown)DeviceSettingsJobsTests.Find(screen, "addressBox")).Value = address;
                            ((Button)DeviceSettingsJobsTests.Find(screen, "addDeviceButton")).PerformClick();
                            foreach (var (type, function, at, count) in new[] { ("Boolean", bitFunction, bit, 1), ("UInt", "OxO3", register, 2) })
                            {
                                ((Button)DeviceSettingsJobsTests.Find(screen, "addVariableButton")).PerformClick();
                                foreach (var (name, item) in new[] { ("typeBox", type), ("functionBox", function) })
                                {
                                    var box = (ComboBox)DeviceSettingsJobsTests.Find(screen, name);
                                    box.SelectedItem = box.Items.Cast<object>().Single(value => value.ToString() == item);
                                }
                                ((NumericUpDown)DeviceSettingsJobsTests.Find(screen, "registerBox")).Value = at;
                                ((NumericUpDown)DeviceSettingsJobsTests.Find(screen, "registerCountBox")).Value = count;
                            }
                        }
                        return Task.CompletedTask;
                    });

                    await SerialJobsTests.Menu(form, "menuCompiler");
                    Assert.True(await MainWindow.Until(() => relay.OnlineDebug.Program != null && form.Presenter.IsProgramming == false),
                        "the program was not written: " + string.Join(" | ", MainWindow.Messages));
                    // A request of the master's data file for each variable, at a node of its own.
                    var requests = File.ReadAllLines(Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, "Master.dat"));
                    Assert.Equal(4, requests.Select(line => string.Join(":", line.Split(':').Skip(6))).Distinct().Count());
                });
            }
        }

        /// <summary>
        /// Device → Write firmware, answered yes: the packet's firmware (4.2.19) is written into the
        /// relay (4.2.17), which reports the new version after its reboot.
        /// </summary>
        [Fact]
        public void FirmwareOfThePacketIsWrittenAndReportedAfterTheReboot()
        {
            using var relay = new ModbusTcpRelay(0, "RELAY-P", "4.2.17", "45");
            relay.Start();
            using (InstallRelayPacket())
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    await MainWindow.NewProjectAsync(kernel, form, "relay-p");
                    await DeviceJobsTests.FindRelay(form, relay, "relay-p");
                    await SerialJobsTests.Menu(form, "menuWriteFirmware");
                    Assert.True(await MainWindow.Until(() => MainWindow.Messages.Any(item => item.Contains(Properties.Resources.String461))),
                        "the firmware was not written: " + string.Join(" | ", MainWindow.Messages));
                }, onDialog: dialog =>
                {
                    var yes = MainWindow.Controls(dialog).OfType<Button>().FirstOrDefault(item => item.DialogResult == DialogResult.Yes);
                    if (yes != null)
                        dialog.DialogResult = DialogResult.Yes;
                    return yes != null;
                });
            }
        }

        /// <summary>
        /// The packet of RELAY-P, a PR200-24.2 of containers version 2, with what writing a program
        /// and firmware reads: the link file, the logic and master Modbus containers, the program
        /// builder (stubs/ProgramBuilder), the largest program, the firmware and its version; for the
        /// settings and the master's slave devices, the parameters module, an RS-485 interface and
        /// the registers of the devices' addresses.
        /// </summary>
        private static IDisposable InstallRelayPacket()
        {
            var description = DeviceDescription.LoadDescription(new Jalmenex.ExternalData.SourceData().GetResource("Jalmenex.ExternalData.PR200-24.2.tag"));
            description.Dev = "relay-p";
            description.Name = "RELAY-P";
            var family = new ContainersVer2System
            {
                BaseDirectory = "relay-p", UtilsPacketVersion = "1.0.5", LinkFileName = "relay-p/links.lnk", LogicFileName = "logic.dsc",
                ProgramBuilderFileName = "ProgramBuilder.exe", UserProgramMaxSize = 65536, ContainerParametersModuleName = "ContainerParametersView",
                DeviceAddressStartRegister = 0x2000, DeviceAddressEndRegister = 0x200F, DeviceIpAddressStartRegister = 0x2100, DeviceIpAddressEndRegister = 0x211F
            };
            family.ContainerDescriptions.Add(new ContainerDescription { Id = 4357, Name = "Master", DetailDescriptorFileName = "master.dsc" });
            family.DeviceInterfaces.Add(new InterfaceDescription { Name = "RS485", DisplayName = "RS-485", InterfaceType = InterfaceType.RS485 });
            description.DeviceFamily = family;
            const string sections = "[PROPERTIES]\r\n[/PROPERTIES]\r\n[DESCRIPTORS]\r\n[/DESCRIPTORS]\r\n[NODE_KAT]\r\n[/NODE_KAT]\r\n";
            // The properties of a slave device's address, of a bit that the master reads and one that
            // it writes, and of a value of two registers that it reads.
            const string master = "[PROPERTY ADDRESS]\r\nTYPE=UNSIGNED\r\nSIZE=2\r\nREAD=YES\r\nWRITE=YES\r\nOPERATIVE=YES\r\nKOMPLEX_TYPES=NO\r\n[/PROPERTY]\r\n"
                + "[PROPERTY BIT]\r\nTYPE=ENUM\r\nSIZE=1\r\nREAD=YES\r\nWRITE=NO\r\nOPERATIVE=YES\r\nKOMPLEX_TYPES=NO\r\n[/PROPERTY]\r\n"
                + "[PROPERTY SETBIT]\r\nTYPE=ENUM\r\nSIZE=1\r\nREAD=YES\r\nWRITE=YES\r\nOPERATIVE=YES\r\nKOMPLEX_TYPES=NO\r\n[/PROPERTY]\r\n"
                + "[PROPERTY VALUE]\r\nTYPE=UNSIGNED\r\nSIZE=4\r\nREAD=YES\r\nWRITE=NO\r\nOPERATIVE=YES\r\nKOMPLEX_TYPES=NO\r\n[/PROPERTY]\r\n[/PROPERTIES]";
            return MainWindow.InstallPacket(description,
                ("Device/relay-p/links.lnk", "[LINKS]\r\n[/LINKS]\r\n[CONTAINERS]\r\nLOGIC=Logic\r\nMASTER=Master\r\n[/CONTAINERS]\r\n"),
                ("Device/relay-p/logic.dsc", "[CONTAINER]\r\nNAME=Logic\r\n[/CONTAINER]\r\n" + sections),
                ("Device/relay-p/master.dsc", "[CONTAINER]\r\nNAME=Master\r\n[/CONTAINER]\r\n" + sections.Replace("[/PROPERTIES]", master)),
                ("Device/ProgramBuilder.exe", File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProgramBuilder.exe"))),
                ("firmware.ver", Encoding.ASCII.GetBytes("4.2.19")), ("firmware.fw", Encoding.ASCII.GetBytes("4.2.19").Concat(new byte[4090]).ToArray()));
        }
    }
}
