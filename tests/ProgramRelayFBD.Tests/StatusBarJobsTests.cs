using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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

        /// <summary>
        /// A line drawn is compiled in the background as a block put on the scheme is: once a timer
        /// that drives two outputs is counted, a line back from its output to its input shows the
        /// warning of a loop without a delay line.
        /// </summary>
        [Fact]
        public void ALineDrawnIsCompiledInTheBackground()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                Element timer = null;
                await document.PauseCompilingServiceAsync(() =>
                {
                    timer = PlaceFromPalette(form, view, "TON", 300, 100);
                    foreach (var output in document.ActiveLayer.Nodes.OfType<ElementOutput>().Take(2))
                        document.Connect(timer.PortConnections.First(port => port.TypePort == PortType.Output), output.PortConnections.Single(), Connector.Factory);
                    return Task.CompletedTask;
                });
                Assert.True(await MainWindow.Until(() => form.GetStatusPanel(TypeStatusPanel.FunctionalBlock).Value == 1));

                // The poll's error of the missing port may replace the warning a moment later.
                var status = form.stripTableLayoutPanel.GetControlFromPosition(0, 0);
                var shown = new List<string>();
                status.TextChanged += (_, _) => shown.Add(((DomainLayer.Compilers.CompilerErrorData)status.Tag)?.Message);
                document.Connect(timer.PortConnections.First(port => port.TypePort == PortType.Output),
                    timer.PortConnections.First(port => port.TypePort == PortType.Input), Connector.Factory);
                Assert.True(await MainWindow.Until(() => shown.Contains(Properties.Resources.MustBeDelayLine)), "status: " + string.Join(", ", shown));
            });
        }

        /// <summary>
        /// The block indicator, shown from the View menu, is painted for a new project of the
        /// SMI200, whose 128 blocks set its maximum below 200 before anything is compiled.
        /// </summary>
        [Fact]
        public void TheBlockIndicatorShownIsPaintedForADeviceOfFewBlocks()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var command = form.CommandsStatusPanel.Single(item => ((StatusPanelState)item.Properties.Tag).TypePanel == TypeStatusPanel.FunctionalBlock);
                var shown = command.Checked;
                if (!shown)
                    command.PerformClick();
                await MainWindow.NewProjectAsync(kernel, form, "smi200");
                var blocks = form.GetStatusPanel(TypeStatusPanel.FunctionalBlock);
                Assert.Equal(128, blocks.Properties.Maximum);
                using (var bitmap = new System.Drawing.Bitmap(blocks.Width, blocks.Height))
                    blocks.DrawToBitmap(bitmap, blocks.ClientRectangle);
                if (!shown)
                    command.PerformClick();
            });
        }

        /// <summary>
        /// An indicator squeezed to an empty client area, as in a minimized window, takes the
        /// new size and is painted again once it grows.
        /// </summary>
        [Fact]
        public void AnIndicatorSqueezedToNothingIsPaintedAgainWhenItGrows()
        {
            using (var bar = new ProgressBarColor { Value = 50 })
            using (var bitmap = new System.Drawing.Bitmap(100, 23))
            {
                bar.Size = System.Drawing.Size.Empty;
                bar.Size = bitmap.Size;
                bar.DrawToBitmap(bitmap, bar.ClientRectangle);
            }
        }
    }
}
