using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Nevron.UI.WinForm.Controls;
using Ninject;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.PresentationLayer;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class VisualizationJobsTests
    {
        /// <summary>
        /// A device with a display, from a packet installed for the user, as the program reads
        /// packets: its new project loads the visualization module from the program's folder, whose
        /// screens manager (View menu) adds a screen and opens it in a tab of the main window.
        /// </summary>
        [Fact]
        public void VisualizationScreenIsAddedAndShown()
        {
            using (MainWindow.InstallPacket(Packet("relay-d", new GraphicsDisplay())))
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    await MainWindow.NewProjectAsync(kernel, form, "relay-d");
                    var module = form.Presenter.VisualizationModule;
                    Assert.Equal("Jalmenex.Visualization.VisualizationAdapter", module.GetType().FullName);

                    var tree = ShowScreensManager(form);
                    Assert.Equal(new[] { "Экран 1" }, tree.Nodes.Cast<TreeNode>().Select(node => node.Text));

                    ((Button)MainWindow.Controls(form).Single(control => control.Name == "AddScreenButton")).PerformClick();
                    Assert.Equal(new[] { "Экран 1", "Экран 2" }, tree.Nodes.Cast<TreeNode>().Select(node => node.Text));
                    var tab = form.DockManager.DocumentManager.Documents.Single(document => document.Text == "Экран 2");
                    Assert.Same(tab, form.DockManager.DocumentManager.ActiveDocument);
                    Assert.True(form.GetProjectDocument().IsModified);

                    // What is typed on the screen is kept with the project and built into the program.
                    ((TextBox)tab.Client).Lines = new[] { "Температура" };
                    Assert.Contains("Температура", Encoding.UTF8.GetString(module.SerializeToJson().ToArray()));
                    using var memory = new MemoryStream();
                    module.Compiling(null).BuildToMemory(memory);
                    Assert.Contains("Температура", Encoding.GetEncoding(1251).GetString(memory.ToArray()));
                });
            }
        }

        /// <summary>
        /// A project of a device without a display moved to one with a display (Change target): View
        /// offers the screens manager of the new device, with its first screen. Moved back, the tab of
        /// a screen added there closes with the screens.
        /// </summary>
        [Fact]
        public void AProjectMovedToADeviceWithADisplayOffersItsScreensAndMovedBackClosesThem()
        {
            using (MainWindow.InstallPacket(Packet("relay-d", new GraphicsDisplay())))
            using (MainWindow.InstallPacket(Packet("relay-n", null)))
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    await MainWindow.NewProjectAsync(kernel, form, "relay-n");
                    var targets = kernel.Get<IDeviceTargetRepository>();
                    DeviceSettingsJobsTests.SetField(form.Presenter, "_selectDeviceService", new DeviceSettingsJobsTests.PickedDevice(targets.GetByDevValue("relay-d").GetDeviceDescription()));
                    await form.Presenter.ChangeTargetPlatform();

                    Assert.Equal(new[] { "Экран 1" }, ShowScreensManager(form).Nodes.Cast<TreeNode>().Select(node => node.Text));
                    ((Button)MainWindow.Controls(form).Single(control => control.Name == "AddScreenButton")).PerformClick();
                    Assert.Contains(form.DockManager.DocumentManager.Documents, document => document.Text == "Экран 2");
                    DeviceSettingsJobsTests.SetField(form.Presenter, "_selectDeviceService", new DeviceSettingsJobsTests.PickedDevice(targets.GetByDevValue("relay-n").GetDeviceDescription()));
                    await form.Presenter.ChangeTargetPlatform();
                    Assert.DoesNotContain(form.DockManager.DocumentManager.Documents, document => document.Text == "Экран 2");
                });
            }
        }

        /// <summary>
        /// A screen opened twice from the screens manager (double click) has one tab, which the second
        /// double click brings to the front.
        /// </summary>
        [Fact]
        public void AScreenOpenedAgainGoesToItsTab()
        {
            using (MainWindow.InstallPacket(Packet("relay-d", new GraphicsDisplay())))
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    await MainWindow.NewProjectAsync(kernel, form, "relay-d");
                    var tree = ShowScreensManager(form);
                    var doubleClick = typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic);
                    doubleClick.Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(tree.Nodes[0], MouseButtons.Left, 2, 0, 0) });
                    form.DockManager.DocumentManager.ActiveDocument = form.DockManager.DocumentManager.Documents.First();
                    doubleClick.Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(tree.Nodes[0], MouseButtons.Left, 2, 0, 0) });

                    var tab = Assert.Single(form.DockManager.DocumentManager.Documents, document => document.Text == "Экран 1");
                    Assert.Same(tab, form.DockManager.DocumentManager.ActiveDocument);
                });
            }
        }

        private static DeviceDescription Packet(string dev, Display display) => new DeviceDescription
        {
            Name = dev.ToUpperInvariant(), Dev = dev, CodePage = 1251, MasterModbus = new MasterModbusDescription(),
            DeviceFamily = new ContainersVer2System { BaseDirectory = dev, UtilsPacketVersion = "1.0.1", Display = display }
        };

        private static TreeView ShowScreensManager(Form1 form)
        {
            var view = (NCommand)typeof(Form1).GetField("viewCommand", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            view.Commands.Cast<NCommand>().Single(command => command.Properties.Text == "Менеджер экранов").PerformClick();
            return (TreeView)MainWindow.Controls(form).Single(control => control.Name == "ScreensTree");
        }
    }
}
