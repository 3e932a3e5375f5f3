using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ninject;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.PresentationLayer;
using RelayStandIn;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// Online debugging from the main window against the relay stand-in on 127.0.0.1.
    /// </summary>
    public class OnlineJobsTests
    {
        /// <summary>
        /// Input I1 wired to output Q1, the relay holding that program: online debugging starts
        /// through its start window, the scheme shows the value that the relay reports and then the
        /// one it changes to; a relay that falls silent is reported and debugging ends.
        /// </summary>
        [Fact]
        public void OnlineDebuggingShowsTheValuesTheRelayReportsAndReportsASilentRelay()
        {
            using var relay = new ModbusTcpRelay(0, "PR200-24.2", "2.1.7", "42");
            relay.Start();
            var notAnswered = false;
            MainWindow.Run(async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var document = await MainWindow.NewProjectAsync(kernel, form, "pr200-24.2");
                form.WindowState = FormWindowState.Maximized;
                form.Device.IpAddress = "127.0.0.1";
                form.Device.TcpPort = (ushort)relay.Port;
                form.Device.ConnectionType = ConnectionType.Ethernet;
                Assert.True(await Until(() => form.ConnectedDescription != null), "the relay was not found");

                var view = (DrawingView)document.GetMainView();
                var input = document.ActiveLayer.Nodes.OfType<ElementInput>().First();
                var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                document.Connect(input.PortConnections.First(port => port.TypePort == PortType.Output),
                    output.PortConnections.First(port => port.TypePort == PortType.Input), Connector.Factory);
                // The program as the loader writes it into the relay.
                var program = await view.CreateUserPrograms(CancellationToken.None);
                relay.OnlineDebug.Program = program.Program.Generator.GetPrograms()
                    .SelectMany(item => item.GetCode()).Select(item => (byte)item).ToArray();

                var debugging = form.Presenter.EnableOnlineDebugMode(view, form.Device);
                Assert.True(await Until(() => relay.OnlineDebug.ReadInstructions.Length > 0), "the relay was asked for no value");
                Assert.True(relay.OnlineDebug.Started);
                Assert.IsType<OnlineDebuggingMainFormState>(form.Presenter.MainFormState);

                bool Shows(string text) => document.ActiveLayer.Nodes.OfType<ShapeValue>().Any(shape => shape.Visible && shape.Text == text);
                foreach (var value in new[] { 7, 9 })
                {
                    lock (relay.OnlineDebug.StackValues)
                        foreach (var instruction in relay.OnlineDebug.ReadInstructions)
                            relay.OnlineDebug.StackValues[instruction] = value;
                    Assert.True(await Until(() => Shows(value.ToString())), $"the scheme does not show {value}");
                }

                relay.Silent = true;
                Assert.True(await Until(() => notAnswered), "the silent relay was not reported");
                Assert.True(await Task.WhenAny(debugging, Task.Delay(10000)) == debugging, "debugging did not end");
                Assert.IsNotType<OnlineDebuggingMainFormState>(form.Presenter.MainFormState);
                Assert.Empty(document.ActiveLayer.Nodes.OfType<ShapeValue>());
            }, onDialog: dialog =>
            {
                if (dialog is not DeviceNotAnsweredView)
                    return false;
                notAnswered = true;
                dialog.DialogResult = DialogResult.Cancel;
                return true;
            });
        }

        private static async Task<bool> Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                await Task.Delay(200);
            return condition();
        }
    }
}
