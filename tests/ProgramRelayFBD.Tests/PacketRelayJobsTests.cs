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
        /// builder (stubs/ProgramBuilder), the largest program, the firmware and its version.
        /// </summary>
        private static IDisposable InstallRelayPacket()
        {
            var description = DeviceDescription.LoadDescription(new Jalmenex.ExternalData.SourceData().GetResource("Jalmenex.ExternalData.PR200-24.2.tag"));
            description.Dev = "relay-p";
            description.Name = "RELAY-P";
            var family = new ContainersVer2System
            {
                BaseDirectory = "relay-p", UtilsPacketVersion = "1.0.5", LinkFileName = "relay-p/links.lnk", LogicFileName = "logic.dsc",
                ProgramBuilderFileName = "ProgramBuilder.exe", UserProgramMaxSize = 65536
            };
            family.ContainerDescriptions.Add(new ContainerDescription { Id = 4357, Name = "Master", DetailDescriptorFileName = "master.dsc" });
            description.DeviceFamily = family;
            const string sections = "[PROPERTIES]\r\n[/PROPERTIES]\r\n[DESCRIPTORS]\r\n[/DESCRIPTORS]\r\n[NODE_KAT]\r\n[/NODE_KAT]\r\n";
            return MainWindow.InstallPacket(description,
                ("Device/relay-p/links.lnk", "[LINKS]\r\n[/LINKS]\r\n[CONTAINERS]\r\nLOGIC=Logic\r\nMASTER=Master\r\n[/CONTAINERS]\r\n"),
                ("Device/relay-p/logic.dsc", "[CONTAINER]\r\nNAME=Logic\r\n[/CONTAINER]\r\n" + sections),
                ("Device/relay-p/master.dsc", "[CONTAINER]\r\nNAME=Master\r\n[/CONTAINER]\r\n" + sections),
                ("Device/ProgramBuilder.exe", File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProgramBuilder.exe"))),
                ("firmware.ver", Encoding.ASCII.GetBytes("4.2.19")), ("firmware.fw", Encoding.ASCII.GetBytes("4.2.19").Concat(new byte[4090]).ToArray()));
        }
    }
}
