using System.Linq;
using Nevron.Diagram;
using ProgramRelayFBD.PresentationLayer;
using Xunit;
using static ProgramRelayFBD.Tests.SchemeEditorJobsTests;

namespace ProgramRelayFBD.Tests
{
    public class StatusBarJobsTests
    {
        /// <summary>
        /// Each timer put between an input and two outputs is compiled in the background, and the
        /// status bar then counts its block and the RAM of the value that it hands to both outputs.
        /// </summary>
        [Fact]
        public void TheStatusBarShowsWhatTheCompiledSchemeUses()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                var blocks = form.GetStatusPanel(TypeStatusPanel.FunctionalBlock);
                var ram = form.GetStatusPanel(TypeStatusPanel.Ram);
                var used = new int[3];
                for (var count = 1; count <= 2; count++)
                {
                    var timer = PlaceFromPalette(form, view, "TON", 300, 100 * count);
                    document.Connect(document.ActiveLayer.Nodes.OfType<ElementInput>().ElementAt(count).PortConnections.Single(),
                        timer.PortConnections.First(port => port.TypePort == PortType.Input), Connector.Factory);
                    foreach (var output in document.ActiveLayer.Nodes.OfType<ElementOutput>().Skip(2 * count).Take(2))
                        document.Connect(timer.PortConnections.First(port => port.TypePort == PortType.Output),
                            output.PortConnections.Single(), Connector.Factory);
                    Assert.True(await MainWindow.Until(() => blocks.Value == count), "blocks: " + blocks.Value);
                    used[count] = ram.Value;
                    Assert.True(used[count] > used[count - 1], "RAM: " + string.Join(", ", used));
                }
                Assert.Equal(string.Format(Properties.Resources.String234 + ": {0}%", blocks.Percent), blocks.Properties.Text);
                Assert.Empty(MainWindow.Messages);
            });
        }
    }
}
