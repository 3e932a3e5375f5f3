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
            return MainWindow.InstallPacket(description,
                ("Device/relay-p/links.lnk", "[LINKS]\r\n[/LINKS]\r\n[CONTAINERS]\r\nLOGIC=Logic\r\nMASTER=Master\r\n[/CONTAINERS]\r\n"),
                ("Device/relay-p/logic.dsc", "[CONTAINER]\r\nNAME=Logic\r\n[/CONTAINER]\r\n"),
                ("Device/relay-p/master.dsc", "[CONTAINER]\r\nNAME=Master\r\n[/CONTAINER]\r\n"),
                ("Device/ProgramBuilder.exe", File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProgramBuilder.exe"))),
                ("firmware.ver", Encoding.ASCII.GetBytes("4.2.19")), ("firmware.fw", Encoding.ASCII.GetBytes("4.2.19").Concat(new byte[4090]).ToArray()));
        }
    }
}
