using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DomainTemplates;
using Jalmenex.DeviceModules.Models;
using Jalmenex.ExternalInterfaces;
using static Jalmenex.ExternalInterfaces.ExtensionNevronMethods;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Containers;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Ninject;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.Calibrating.PR200;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Calibrating.PR200.Presenters;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.InfrastructureLayer.Details.DeviceSettings;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Proxies;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class DeviceSettingsJobsTests
    {
        /// <summary>
        /// Device settings: an extension module added from the context menu of the settings tree of
        /// the project's PR200-220.2, opened from its file, joins the project in the first slot and
        /// puts its inputs and outputs on the scheme, the slot in their titles; its input joined to its
        /// output drives it in the simulation. The project saved and opened again keeps them and the
        /// line; the line taken away, the module removed in the tree takes them away.
        /// </summary>
        [Fact]
        public void AModuleAddedInTheSettingsPutsItsInputsAndOutputsOnTheSchemeKeptInTheSavedProject()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            MainWindow.Run(rebind: kernel => kernel.Rebind<IShowSaveFileDialog>().ToConstant(new SchemeEditorJobsTests.SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                await MainWindow.NewProjectAsync(kernel, form, "pr200-220.2");
                await form.SerializationPresenter.SaveProject(form.GetProjectDocument(), true);
            });

            MainWindow.Run(args: new[] { "-hide", file }, rebind: MainWindow.JoinStModule, job: async (kernel, form) =>
            {
                Assert.True(await MainWindow.Until(() => form.GetProjectDocument() != null || MainWindow.Messages.Any()));
                await InSettings(form, view => Task.FromResult(AddModule(view, "PRM-220.2")));

                var document = form.GetProjectDocument();
                var inputs = document.ActiveLayer.Nodes.OfType<ModuleInputElement>().ToList();
                var outputs = document.ActiveLayer.Nodes.OfType<Elements.DynamicElements.ModuleOutputElement>().ToList();
                Assert.Equal(Enumerable.Range(1, 8).Select(i => $"I{i}{Environment.NewLine}(1)"), inputs.Select(item => item.Title));
                Assert.Equal(Enumerable.Range(1, 8).Select(i => $"Q{i}{Environment.NewLine}(1)"), outputs.Select(item => item.Title));
                // The module's inputs and outputs stand below the device's, 20 mm apart, on the left side and in the outputs' column.
                var column = document.ActiveLayer.Nodes.OfType<BaseElementOutput>().First().Location.X;
                Assert.Equal(Enumerable.Range(0, 16).Select(i => new NPointF(0, 20 * i)), document.ActiveLayer.Nodes.OfType<BaseElementInput>().Select(item => item.Location));
                Assert.Equal(Enumerable.Range(0, 16).Select(i => new NPointF(column, 20 * i)), document.ActiveLayer.Nodes.OfType<BaseElementOutput>().Select(item => item.Location));
                document.Connect(inputs[2].PortConnections.Single(port => port.TypePort == PortType.Output),
                    outputs[2].PortConnections.Single(port => port.TypePort == PortType.Input), Connector.Factory);
                var view = (DrawingView)document.GetMainView();
                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator);
                inputs[2].OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), inputs[2]));
                await view.RunSimulateStep();
                var value = (byte[])((BaseVariable)view.GetSimulatorService().GetVariable(outputs[2].GetVariableDescriptors().Single())).ValueSimulator;
                Assert.Contains(value, item => item != 0);
                await form.Presenter.SwitchSimulationMode(form);
                await form.SerializationPresenter.SaveProject(document);
                Assert.Empty(MainWindow.Messages);
            });

            MainWindow.Run(args: new[] { "-hide", file }, rebind: MainWindow.JoinStModule, job: async (kernel, form) =>
            {
                Assert.True(await MainWindow.Until(() => form.GetProjectDocument() != null || MainWindow.Messages.Any()));
                var layer = form.GetProjectDocument().ActiveLayer;
                Assert.Equal(8, layer.Nodes.OfType<ModuleInputElement>().Count());
                Assert.Equal(8, layer.Nodes.OfType<Elements.DynamicElements.ModuleOutputElement>().Count());
                layer.RemoveChild(Assert.Single(layer.Nodes.OfType<Connector>()));
                var module = Assert.Single(kernel.Get<IProjectSettingsModelRepository>().GetDeviceExtensionModels());
                Assert.Equal(0u, module.SlotNumber);

                await InSettings(form, async view =>
                {
                    var tree = MainWindow.Controls(view).OfType<NTreeViewEx>().Single();
                    var node = tree.Nodes.GetAllTreeNodes().Single(item => item.Text.StartsWith("PRM-220.2"));
                    var shown = SchemeEditorJobsTests.ChooseFromContextMenu(Properties.Resources.RemoveModule);
                    RightClick(tree, node);
                    Assert.Contains(Properties.Resources.RemoveModule, await shown);
                });
                Assert.Empty(layer.Nodes.OfType<ModuleInputElement>());
                Assert.Empty(layer.Nodes.OfType<Elements.DynamicElements.ModuleOutputElement>());
                Assert.Empty(kernel.Get<IProjectSettingsModelRepository>().GetDeviceExtensionModels());
                Assert.Empty(MainWindow.Messages);
            });
            System.IO.File.Delete(file);
        }

        /// <summary>
        /// Device settings: two modules added in one visit join the project when the window closes,
        /// though the first cannot put its inputs and outputs on the scheme (its description names an
        /// input plug-in that is not installed): its error is shown, and the second's are placed.
        /// </summary>
        [Fact]
        public void TwoModulesAddedInOneVisitJoinTheProjectThoughTheFirstFails()
        {
            var input = ModuleDescriptionAgent.Instance.GetModuleDescriptions().Single(item => item.Dev == "prm-220.2").InputDescriptions[0];
            var name = input.ModuleName;
            input.ModuleName = "Missing";
            try
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    await MainWindow.NewProjectAsync(kernel, form, "pr200-220.2");
                    await InSettings(form, view =>
                    {
                        AddModule(view, "PRM-220.2");
                        AddModule(view, "PRM-220.6");
                        return Task.CompletedTask;
                    });
                    Assert.Equal(new[] { "prm-220.2", "prm-220.6" }, kernel.Get<IProjectSettingsModelRepository>().GetDeviceExtensionModels().Select(item => item.HardwareDev));
                    Assert.Equal(new[] { 2u }, form.GetProjectDocument().ActiveLayer.Nodes.OfType<ModuleInputElement>().Select(item => item.DeviceModuleModel.SlotNumber + 1).Distinct());
                    Assert.Contains(string.Format(Properties.Resources.ModuleNotFound, "Missing"), Assert.Single(MainWindow.Messages));
                });
            }
            finally
            {
                input.ModuleName = name;
            }
        }

        /// <summary>
        /// Device settings: the tree of a new project shows its LoRa interface with the modules; Escape
        /// closes the context menu of the settings tree alone; the settings window stays open, takes
        /// the keys that follow and adds no module.
        /// </summary>
        [Fact]
        public void EscapeClosesTheSettingsContextMenuAlone()
        {
            MainWindow.Run(rebind: MainWindow.JoinStModule, job: async (kernel, form) =>
            {
                await MainWindow.NewProjectAsync(kernel, form);
                var settings = kernel.Get<IProjectSettingsModelRepository>();
                await InSettings(form, async view =>
                {
                    var tree = MainWindow.Controls(view).OfType<NTreeViewEx>().Single();
                    Assert.Contains(tree.Nodes.GetAllTreeNodes(), node => node.Text == "Интерфейс LoRa (1)");
                    var modules = tree.Nodes.GetAllTreeNodes().Single(node => node.Text == Properties.Resources.ExtensionModules);
                    // Keys come as the X server gives them: queued for the window's loop, which hands them to the message filters.
                    var post = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                        .Single(method => method.Name == "PostMessage" && method.GetParameters().Length == 4);
                    void Press(Keys key)
                    {
                        foreach (var message in new[] { 0x100, 0x101 })
                            post.Invoke(null, new[] { tree.Handle, Enum.ToObject(post.GetParameters()[1].ParameterType, message), (IntPtr)(int)key, IntPtr.Zero });
                    }
                    var pressed = false;
                    using var timer = new System.Windows.Forms.Timer { Interval = 50 };
                    timer.Tick += (_, _) =>
                    {
                        if (pressed || ToolStripManager.FindToolStrip("NContextMenu") == null)
                            return;
                        pressed = true;
                        Press(Keys.Escape);
                    };
                    timer.Start();
                    var point = tree.GetItemRect(modules).Center;
                    foreach (var handler in new[] { "OnMouseDown", "OnMouseUp" })
                        SchemeEditorJobsTests.Invoke(tree, handler, new MouseEventArgs(MouseButtons.Right, 1, point.X, point.Y, 0));
                    Assert.True(pressed, "the menu did not show");
                    Press(Keys.Down);
                    await Task.Delay(500);
                    Assert.True(view.Visible);
                    Assert.Empty(settings.GetDeviceExtensionModels());
                });
            });
        }

        /// <summary>
        /// Device settings of a packet relay: its parameters, password, clock and Ethernet; the
        /// parameters read from the relay, one changed and written, read back.
        /// </summary>
        [Fact]
        public void TheParametersOfAPacketRelayAreReadWrittenAndReadBack()
        {
            RunWithRelay3(async (form, relay) =>
            {
                await InSettings(form, async settings =>
                {
                    Assert.Equal(new[] { "Параметры", "Пароль", "Часы", "Ethernet" },
                        MainWindow.Controls(settings).OfType<NTreeViewEx>().Single().Nodes.Cast<NTreeNode>().Select(node => node.Text));
                    var screen = Select(settings, "Параметры");
                    var grid = (DataGridView)Find(screen, "parametersGrid");
                    Assert.Equal(new[] { "Задержка", "IP-адрес" }, grid.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[1].Value));

                    ((Button)Find(screen, "readButton")).PerformClick();
                    Assert.True(await MainWindow.Until(() => "0".Equals(grid[2, 0].Value)), "the parameters were not read");
                    grid[2, 0].Value = "250";
                    ((Button)Find(screen, "writeButton")).PerformClick();
                    Assert.True(await MainWindow.Until(() => Find(screen, "writeButton").Enabled));
                });
                await InSettings(form, async settings =>
                {
                    var screen = Select(settings, "Параметры");
                    var grid = (DataGridView)Find(screen, "parametersGrid");
                    ((Button)Find(screen, "readButton")).PerformClick();
                    Assert.True(await MainWindow.Until(() => "250".Equals(grid[2, 0].Value)), "the parameter was not written");
                    Assert.Equal("0.0.0.0", grid[2, 1].Value);
                });
                Assert.Empty(MainWindow.Messages);
            });
        }

        /// <summary>
        /// Device settings of a packet relay whose device names the master Modbus container: the
        /// master's node stands under the parameters beside the password and clock, and a slave device
        /// with two variables added there puts the variables, named by the program, into the project's variables.
        /// </summary>
        [Fact]
        public void TheMasterModbusNodeOfAPacketRelayAddsASlaveDeviceWithItsVariables()
        {
            RunWithRelay3(async (form, relay) =>
            {
                await InSettings(form, settings =>
                {
                    var tree = MainWindow.Controls(settings).OfType<NTreeViewEx>().Single();
                    Assert.Equal(new[] { "Параметры", "Пароль", "Часы", "Ethernet" }, tree.Nodes.Cast<NTreeNode>().Select(node => node.Text));
                    Assert.Contains("Мастер Modbus", tree.Nodes[0].Nodes.Cast<NTreeNode>().Select(node => node.Text));
                    var screen = Select(settings, "Мастер Modbus");
                    Find(screen, "deviceNameBox").Text = "Boiler";
                    ((Button)Find(screen, "addDeviceButton")).PerformClick();
                    ((Button)Find(screen, "addVariableButton")).PerformClick();
                    ((Button)Find(screen, "addVariableButton")).PerformClick();
                    return Task.CompletedTask;
                });
                Assert.Equal(2, form.GetProjectDocument().ManagerInfoVariables.GetVariables().OfType<Helper.RemoteNetworkVariableInfo>().Count());
                Assert.Empty(MainWindow.Messages);
            }, master: true);
        }

        /// <summary>
        /// Device settings of a packet relay, its master Modbus node: a variable whose add the program
        /// refuses (type Byte) leaves the slave device's variables and the project's as they were, and
        /// the refusal shows.
        /// </summary>
        [Fact]
        public void AVariableThatTheMasterModbusNodeRefusesLeavesTheDeviceAndTheProjectAsTheyWere()
        {
            RunWithRelay3(async (form, relay) =>
            {
                await InSettings(form, settings =>
                {
                    var screen = Select(settings, "Мастер Modbus");
                    ((Button)Find(screen, "addDeviceButton")).PerformClick();
                    ((ComboBox)Find(screen, "typeBox")).SelectedItem = ProgramRelayFbd.Messages.VariableType.Byte;
                    ((Button)Find(screen, "addVariableButton")).PerformClick();
                    Assert.Empty(((ListBox)Find(screen, "variablesList")).Items);
                    return Task.CompletedTask;
                });
                Assert.Empty(form.GetProjectDocument().ManagerInfoVariables.GetVariables().OfType<Helper.RemoteNetworkVariableInfo>());
                Assert.Single(MainWindow.Messages);
            }, master: true);
        }

        /// <summary>
        /// Device settings of a packet relay, its password: one set there reaches the relay, the
        /// screen opened again shows the relay as protected, a wrong old password is refused as the
        /// program checks it, the right one changes it.
        /// </summary>
        [Fact]
        public void ThePasswordOfAPacketRelayIsSetAndChangedWithTheOldOneOnly()
        {
            RunWithRelay3(async (form, relay) =>
            {
                await InSettings(form, async settings =>
                {
                    var screen = Select(settings, "Пароль");
                    Assert.True(await MainWindow.Until(() => Find(screen, "NewPasswordBox") != null), "the screen did not learn that the relay has no password");
                    Find(screen, "NewPasswordBox").Text = Find(screen, "ConfirmPasswordBox").Text = "1234";
                    ((Button)Find(screen, "WriteButton")).PerformClick();
                    Assert.True(await MainWindow.Until(() => NoBox() && relay.Password == "1234"), "the password did not reach the relay");
                });
                await InSettings(form, async settings =>
                {
                    var screen = Select(settings, "Пароль");
                    Assert.True(await MainWindow.Until(() => Find(screen, "OldPasswordBox") != null), "the screen did not show that the relay has a password");
                    Find(screen, "OldPasswordBox").Text = "0000";
                    Find(screen, "NewPasswordBox").Text = Find(screen, "ConfirmPasswordBox").Text = "5678";
                    var messages = MainWindow.Messages.Count;
                    ((Button)Find(screen, "ChangeButton")).PerformClick();
                    Assert.True(await MainWindow.Until(() => NoBox() && MainWindow.Messages.Count > messages), "a wrong old password was not reported");
                    Assert.Equal("1234", relay.Password);

                    // The button takes the focus as the mouse gives it: under Mono a window whose focused box
                    // the next screen disposes stops.
                    Find(screen, "OldPasswordBox").Text = "1234";
                    Find(screen, "ChangeButton").Focus();
                    ((Button)Find(screen, "ChangeButton")).PerformClick();
                    Assert.True(await MainWindow.Until(() => NoBox() && relay.Password == "5678"), "the right old password did not change it");
                });
            });
        }

        /// <summary>
        /// Device settings of a packet relay, its clock, which the program reads and sets through the
        /// registers of time container 30 in the packet's files.
        /// </summary>
        [Fact]
        public void TheClockOfAPacketRelayIsReadAndSet()
        {
            RunWithRelay3(async (form, relay) =>
            {
                await InSettings(form, async settings =>
                {
                    var screen = Select(settings, "Часы");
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
                });
                Assert.Empty(MainWindow.Messages);
            });
        }

        /// <summary>
        /// The clock of a PR200-220.2 on Ethernet, as on the serial line: a date and time written
        /// with Device → clock reaches the relay's RTC, and Read on the clock node of the settings
        /// tree shows it.
        /// </summary>
        [Fact]
        public void TheClockOfARelayOnEthernetIsWrittenAndReadInTheSettings()
        {
            using var relay = new RelayStandIn.ModbusTcpRelay(0, "PR200-220.2", "2.0", "42");
            relay.Start();
            var written = false;
            MainWindow.Run(async (kernel, form) =>
            {
                await MainWindow.NewProjectAsync(kernel, form, "pr200-220.2");
                await DeviceJobsTests.FindRelay(form, relay, "pr200-220.2");
                await SerialJobsTests.Menu(form, "menuReadWriteTime");
                Assert.True(await MainWindow.Until(() => written), "the clock window did not write the clock");
                await InSettings(form, async settings =>
                {
                    var model = (Models.DateTimeModel)((PropertyGrid)Select(settings, Properties.Resources.String638)).SelectedObject;
                    ((Button)Find(settings, "readButton")).PerformClick();
                    Assert.True(await MainWindow.Until(() => model.DateTime.Year == 2030), "the clock was not read");
                });
                Assert.Empty(MainWindow.Messages);
            }, onDialog: dialog =>
            {
                if (dialog is not DateTimeForm)
                    return false;
                ((DateTimePicker)Find(dialog, "datePicker")).Value = ((DateTimePicker)Find(dialog, "timePicker")).Value = new DateTime(2030, 5, 6, 7, 8, 9);
                ((Button)Find(dialog, "nButton2")).PerformClick();
                written = true;
                dialog.DialogResult = DialogResult.Cancel;
                return true;
            });
            Assert.InRange(relay.ClockTime, new DateTime(2030, 5, 6, 7, 8, 9), new DateTime(2030, 5, 6, 7, 9, 9));
        }

        /// <summary>
        /// The clock node of a relay on the serial line: after Read of the settings, which closes the
        /// port, the node's own button reads the relay's clock again.
        /// </summary>
        [Fact]
        public void TheClockNodesButtonReadsTheClockAfterTheSettingsWereRead()
        {
            using var relay = SerialJobsTests.StartRelay();
            relay.Modbus.ClockTime = new DateTime(2030, 5, 6, 7, 8, 9);
            MainWindow.Run(async (kernel, form) =>
            {
                await SerialJobsTests.FindRelayAsync(kernel, form, relay);
                await InSettings(form, async settings =>
                {
                    var model = (Models.DateTimeModel)((PropertyGrid)Select(settings, Properties.Resources.String638)).SelectedObject;
                    ((Button)Find(settings, "readButton")).PerformClick();
                    Assert.True(await MainWindow.Until(() => model.DateTime.Year == 2030 && Find(settings, "readButton").Enabled), "the clock was not read");
                    relay.Modbus.ClockTime = new DateTime(2031, 5, 6, 7, 8, 9);
                    MainWindow.Controls(settings).OfType<Button>().Single(item => item.Text == Properties.Resources.ReadDateAndTime).PerformClick();
                    Assert.Equal(2031, model.DateTime.Year);
                });
                Assert.Empty(MainWindow.Messages);
            });
        }

        /// <summary>
        /// Device settings: the clock's correction typed there marks the project modified, so
        /// File → Save writes it and Exit asks.
        /// </summary>
        [Fact]
        public void TheClockCorrectionTypedInTheSettingsMarksTheProjectModified()
        {
            MainWindow.Run(async (kernel, form) =>
            {
                var document = await MainWindow.NewProjectAsync(kernel, form);
                document.IsModified = false;
                await InSettings(form, view =>
                {
                    var row = ((PropertyGrid)Select(view, Properties.Resources.String638)).SelectedGridItem;
                    while (row.Parent != null)
                        row = row.Parent;
                    row = row.GridItems.Cast<GridItem>().SelectMany(item => item.GridItems.Cast<GridItem>()).Single(item => item.Label == "Correction");
                    row.GetType().GetMethod("SetValue").Invoke(row, new object[] { "5", null });
                    return Task.CompletedTask;
                });
                Assert.Equal(5f, Assert.Single(kernel.Get<IProjectSettingsModelRepository>().GetAll().OfType<Models.DateTimeModel>()).Correction);
                Assert.True(document.IsModified);
            });
        }

        /// <summary>
        /// Device settings stored with two changed values keep the linker change recorded for one
        /// of them; only a linker change that no changed value matches goes.
        /// </summary>
        [Fact]
        public void StoredSettingsKeepTheLinkerChangeOfAValueStillChanged()
        {
            var settings = new InfrastructureLayer.Adapters.ProjectSettingsModelRepository();
            var device = new DomainLayer.ContainersVer2.Model.DeviceModel();
            settings.Add(device);
            var changes = new InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings.ContainerChangesModelRepository(settings);
            changes.StoreLinkerChange(new DomainLayer.ContainersVer2.Linker.LinkerChange(new DomainLayer.ContainersVer2.Linker.ModifierEntry("VALUE", "1"),
                new ParameterLocation("Settings", 1), DomainLayer.ContainersVer2.Linker.LinkerChangeAction.Remove), device.UniqueId);
            changes.StoreLinkerChange(new DomainLayer.ContainersVer2.Linker.LinkerChange(new DomainLayer.ContainersVer2.Linker.ModifierEntry("VALUE", "3"),
                new ParameterLocation("Settings", 3), DomainLayer.ContainersVer2.Linker.LinkerChangeAction.Remove), device.UniqueId);

            changes.Store(new DomainLayer.ContainersVer2.ValueObjects.ContainerChanges("Settings", new[]
            {
                new Jalmenex.DeviceContainersVer2.ValueObjects.DescriptionNodeValue(1, "VALUE", "1"),
                new Jalmenex.DeviceContainersVer2.ValueObjects.DescriptionNodeValue(2, "VALUE", "2")
            }), device.UniqueId);

            Assert.Equal(1, Assert.Single(changes.LoadLinkerChangesFromAllDevices()).ParameterLocation.ParameterId);
        }

        /// <summary>
        /// Change target: a PR200 project with an extension module whose status goes to a variable
        /// is moved to the SMI200, which takes no modules: the project takes the new device, the
        /// module leaves the project settings and the variable's reference to it is reported.
        /// </summary>
        [Fact]
        public void AProjectMovedToATargetWithoutModulesDropsItsModuleAndReportsTheReference()
        {
            MainWindow.Run(async (kernel, form) =>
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
                var report = Assert.Single(MainWindow.Messages);
                Assert.Contains("PRM-24.2 / 1", report);
            });
        }

        /// <summary>
        /// Change target: a PR200.24.5 project with a not-equal block into Q1 and a PID block into
        /// AO1, both from the library, is moved to the PR200-24.2, which runs neither and has no
        /// analog inputs or outputs: the project takes the new device without them, and its compile
        /// stops at the not-equal block with the compatibility check's message.
        /// </summary>
        [Fact]
        public void AProjectMovedToATargetWithoutItsPidAndNotEqualBlocksIsToldSoByTheCompile()
        {
            MainWindow.Run(async (kernel, form) =>
            {
                var document = await MainWindow.NewProjectAsync(kernel, form);
                var view = (DrawingView)document.GetMainView();
                var notEqual = SchemeEditorJobsTests.PlaceFromPalette(form, view, "NE", 300, 100);
                var pid = SchemeEditorJobsTests.PlaceFromPalette(form, view, "PID", 300, 200);
                document.Connect(notEqual.PortConnections.Last(), document.ActiveLayer.Nodes.OfType<ElementOutput>().First().PortConnections.Single(), Connector.Factory);
                document.Connect(pid.PortConnections.Last(), document.ActiveLayer.Nodes.OfType<ElementOutputAnalogue>().First().PortConnections.Single(), Connector.Factory);

                SetField(form.Presenter, "_selectDeviceService", new PickedDevice(kernel.Get<IDeviceTargetRepository>().GetByDevValue("pr200-24.2").GetDeviceDescription()));
                await form.Presenter.ChangeTargetPlatform();

                Assert.Empty(MainWindow.Messages);
                Assert.Equal("pr200-24.2", form.GetProjectDocument().DeviceDescription.Dev);
                Assert.Empty(document.ActiveLayer.Nodes.OfType<ElementInputAnalogue>().Concat<Element>(document.ActiveLayer.Nodes.OfType<ElementOutputAnalogue>()));
                await form.Presenter.CancelCompilationTask();
                var error = await Assert.ThrowsAsync<AggregateException>(() => form.Presenter.RunCompilerWithCancellation(document.CreateCompiler(view, true), CancellationToken.None));
                var compatibility = Assert.IsType<CompilerException>(error.Flatten().GetBaseException());
                Assert.Equal(Properties.Resources.String321, compatibility.Message);
                Assert.Contains(notEqual, compatibility.Nodes);
            });
        }

        /// <summary>
        /// A PR200-24.2 project moved to the PR200.24.5 has the blocks of the new device's analog
        /// inputs and outputs, with their variables and where a new project of that device has them,
        /// and compiles with AI1 wired to AO1.
        /// </summary>
        [Fact]
        public void AProjectMovedToATargetWithMorePinsHasTheirBlocksAsANewProject()
        {
            MainWindow.Run(async (kernel, form) =>
            {
                var document = await MainWindow.NewProjectAsync(kernel, form, "pr200-24.2");
                var view = (DrawingView)document.GetMainView();
                SetField(form.Presenter, "_selectDeviceService", new PickedDevice(kernel.Get<IDeviceTargetRepository>().GetByDevValue("pr200.24.5").GetDeviceDescription()));
                await form.Presenter.ChangeTargetPlatform();

                Assert.Empty(MainWindow.Messages);
                document.Connect(document.ActiveLayer.Nodes.OfType<ElementInputAnalogue>().First().PortConnections.Single(), document.ActiveLayer.Nodes.OfType<ElementOutputAnalogue>().First().PortConnections.Single(), Connector.Factory);
                await form.Presenter.CancelCompilationTask();
                await form.Presenter.RunCompilerWithCancellation(document.CreateCompiler(view, true), CancellationToken.None);
                static IEnumerable<(Type, string, NPointF, VariableType, GlobalVariableIndex)> Pins(DrawingDocument project) => project.ActiveLayer.Nodes.OfType<Element>().Where(item => item is BaseElementInput || item is BaseElementOutput)
                    .Select(item => (item, variable: (BaseVariableInfo)((IVariableDescriptorContainer)item).GetVariableDescriptors().Single()))
                    .Select(pin => (pin.item.GetType(), pin.item.Title, pin.item.Location, pin.variable.TypeVariable, pin.variable is BaseInputVariableInfo input ? input.GetGlobalVariableIndex() : ((BaseOutputVariableInfo)pin.variable).GetGlobalVariableIndex())).OrderBy(item => item.Title);
                var pins = Pins(document).ToList();
                Assert.Equal(Pins(await MainWindow.NewProjectAsync(kernel, form)), pins);
            });
        }

        /// <summary>
        /// Change target twice between devices that set their time: the project keeps one clock, and
        /// the settings tree shows it once.
        /// </summary>
        [Fact]
        public void TwoTargetChangesLeaveOneClock()
        {
            MainWindow.Run(async (kernel, form) =>
            {
                var targets = kernel.Get<IDeviceTargetRepository>();
                await MainWindow.NewProjectAsync(kernel, form);
                foreach (var dev in new[] { "pr200.24.3", "pr200.24.5" })
                {
                    SetField(form.Presenter, "_selectDeviceService", new PickedDevice(targets.GetByDevValue(dev).GetDeviceDescription()));
                    await form.Presenter.ChangeTargetPlatform();
                    Assert.Equal(dev, form.GetProjectDocument().DeviceDescription.Dev);
                }
                WithoutLora(kernel);

                await InSettings(form, view =>
                {
                    var nodes = MainWindow.Controls(view).OfType<NTreeViewEx>().Single().Nodes.GetAllTreeNodes();
                    Assert.Single(nodes, node => node.Text == Properties.Resources.String638);
                    return Task.CompletedTask;
                });
            });
        }

        /// <summary>
        /// Change target: a PR200-220.2 project with the inputs of an extension module on its scheme
        /// and the input filter in its settings is moved to the PR200-220.1, which cannot filter
        /// its inputs: the filter leaves the settings.
        /// </summary>
        [Fact]
        public void AProjectWithModuleInputsMovedToATargetThatCannotFilterDropsTheInputFilter()
        {
            MainWindow.Run(rebind: MainWindow.JoinStModule, job: async (kernel, form) =>
            {
                await MainWindow.NewProjectAsync(kernel, form, "pr200-220.2");
                await InSettings(form, view => Task.FromResult(AddModule(view, "PRM-220.2")));
                Assert.NotEmpty(form.GetProjectDocument().ActiveLayer.Nodes.OfType<ModuleInputElement>());
                var settings = kernel.Get<IProjectSettingsModelRepository>();
                settings.Add(new Models.InputFilterModel());

                SetField(form.Presenter, "_selectDeviceService", new PickedDevice(kernel.Get<IDeviceTargetRepository>().GetByDevValue("pr200-220.1").GetDeviceDescription()));
                await form.Presenter.ChangeTargetPlatform();

                Assert.Equal("pr200-220.1", form.GetProjectDocument().DeviceDescription.Dev);
                Assert.NotEmpty(form.GetProjectDocument().ActiveLayer.Nodes.OfType<ModuleInputElement>());
                Assert.Empty(settings.GetAll().OfType<Models.InputFilterModel>());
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
        /// The job in the main window with a new project for a packet relay, RELAY-3, installed for
        /// the user, which the program has found on Ethernet (the relay stand-in): its settings
        /// container holds a number and an IP address, its clock is that of time container 30.
        /// </summary>
        internal static void RunWithRelay3(Func<Form1, RelayStandIn.ModbusTcpRelay, Task> job, bool master = false)
        {
            using var relay = new RelayStandIn.ModbusTcpRelay(0, "RELAY-3", "1.0.4", "44");
            relay.Start();
            using (InstallRelayPacket(master))
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    await MainWindow.NewProjectAsync(kernel, form, "relay-3");
                    await DeviceJobsTests.FindRelay(form, relay, "relay-3");
                    await job(form, relay);
                });
            }
        }

        /// <summary>
        /// With the master, the device names the master Modbus container (4357) and has an RS-485 interface.
        /// </summary>
        private static IDisposable InstallRelayPacket(bool master)
        {
            var family = new ContainersVer2System { BaseDirectory = "relay-3", UtilsPacketVersion = "1.0.0", ContainerParametersModuleName = "ContainerParametersView" };
            family.ContainerDescriptions.Add(new ContainerDescription { Id = 1, Name = "Settings", DetailDescriptorFileName = "settings.dsc" });
            family.ContainerDescriptions.Add(new ContainerDescription { Id = 30, Name = "Clock", DetailDescriptorFileName = "clock.dsc" });
            if (master)
            {
                family.ContainerDescriptions.Add(new ContainerDescription { Id = 4357, Name = "Master", DetailDescriptorFileName = "master.dsc" });
                family.DeviceInterfaces.Add(new InterfaceDescription { Name = "RS485", DisplayName = "RS-485", InterfaceType = InterfaceType.RS485 });
            }
            var settings = "[CONTAINER]\r\nNAME=Settings\r\n[/CONTAINER]\r\n[PROPERTIES]\r\n"
                + "[PROPERTY U16]\r\nTYPE=UNSIGNED\r\nSIZE=2\r\n[/PROPERTY]\r\n[PROPERTY IP]\r\nTYPE=UNSIGNED\r\nSIZE=4\r\nMAPPING=6\r\n[/PROPERTY]\r\n[/PROPERTIES]\r\n"
                + "[DESCRIPTORS]\r\n[DESCRIPTOR DELAY]\r\nM0x03=0x1000\r\nM0x0d=1\r\nM0x81=\"Задержка\"\r\nM0x82=\"Задержка\"\r\n[/DESCRIPTOR]\r\n"
                + "[DESCRIPTOR IP]\r\nM0x03=0x1010\r\nM0x0d=2\r\nM0x81=\"IP-адрес\"\r\nM0x82=\"IP-адрес\"\r\n[/DESCRIPTOR]\r\n[/DESCRIPTORS]\r\n"
                + "[NODE_KAT]\r\n[NODE]\r\nPROPERTY=U16\r\nDESCRIPTOR=DELAY\r\n[/NODE]\r\n[NODE]\r\nPROPERTY=IP\r\nDESCRIPTOR=IP\r\n[/NODE]\r\n[/NODE_KAT]\r\n";
            var clock = string.Concat(new[]
            {
                ("223744", RelayStandIn.ModbusTcpRelay.ClockRegister), ("222720", RelayStandIn.ModbusTcpRelay.ClockWriteRegister),
                ("222976", RelayStandIn.ModbusTcpRelay.ClockZoneRegister), ("223232", RelayStandIn.ModbusTcpRelay.ClockTriggerRegister)
            }.Select(item => $"[DESCRIPTOR {item.Item1}]\r\nM0x03={item.Item2}\r\nM0x0d={item.Item1}\r\n[/DESCRIPTOR]\r\n"));
            return MainWindow.InstallPacket(new DeviceDescription { Name = "RELAY-3", Dev = "relay-3", CanSetTime = true, DeviceFamily = family, MasterModbus = new MasterModbusDescription() },
                ("Device/relay-3/settings.dsc", settings), ("Device/relay-3/clock.dsc", clock),
                ("Device/relay-3/master.dsc", "[CONTAINER]\r\nNAME=Master\r\n[/CONTAINER]\r\n[PROPERTIES]\r\n[/PROPERTIES]\r\n[DESCRIPTORS]\r\n[/DESCRIPTORS]\r\n[NODE_KAT]\r\n[/NODE_KAT]\r\n"));
        }

        /// <summary>
        /// The job in the device settings window, as its menu opens it, once its tree is filled; the
        /// window is closed after it, and what its command threw is thrown.
        /// </summary>
        internal static async Task InSettings(Form1 form, Func<DeviceSettingsView, Task> job)
        {
            var shown = new TaskCompletionSource<bool>();
            form.BeginInvoke(new Action(() =>
            {
                try
                {
                    new ShowDeviceSettingsCommand(form).Execute();
                    shown.SetResult(true);
                }
                catch (Exception exception)
                {
                    shown.SetException(exception);
                }
            }));
            DeviceSettingsView view = null;
            Assert.True(await MainWindow.Until(() => (view = Application.OpenForms.OfType<DeviceSettingsView>().FirstOrDefault()) != null
                && MainWindow.Controls(view).OfType<NTreeViewEx>().Single().Nodes.Count > 0), "the device settings did not open");
            try
            {
                await job(view);
            }
            finally
            {
                // The job goes on once the window's loop has ended: under Mono a main window closed
                // inside it never ends its own.
                view.Close();
                await shown.Task;
            }
        }

        /// <summary>
        /// Selects the node of that text in the settings tree, as a click does, and gives the screen shown.
        /// </summary>
        internal static Control Select(DeviceSettingsView view, string text)
        {
            var node = MainWindow.Controls(view).OfType<NTreeViewEx>().Single().Nodes.GetAllTreeNodes().Single(item => item.Text == text);
            node.Select(ItemSelectionAction.ClearAndSelect);
            return view.MainContentControl;
        }

        /// <summary>
        /// The project's settings less the LoRa interface, whose node shows a WPF view, which cannot
        /// load under Mono.
        /// </summary>
        private static IProjectSettingsModelRepository WithoutLora(IKernel kernel)
        {
            var settings = kernel.Get<IProjectSettingsModelRepository>();
            foreach (var lora in settings.GetAll().Where(item => item.GetType().Name == "InterfaceLoraModel").ToList())
                settings.Remove(lora);
            return settings;
        }

        /// <summary>
        /// No box of the program is open over the settings window.
        /// </summary>
        private static bool NoBox()
        {
            return !Application.OpenForms.Cast<Form>().Any(item => item.Modal && item is not DeviceSettingsView);
        }

        /// <summary>
        /// Adds the module of that name from the context menu of the settings tree's extension
        /// modules, as the mouse does; the texts of the menu.
        /// </summary>
        private static string[] AddModule(DeviceSettingsView view, string name)
        {
            var tree = MainWindow.Controls(view).OfType<NTreeViewEx>().Single();
            var modules = tree.Nodes.GetAllTreeNodes().Single(node => node.Text == Properties.Resources.ExtensionModules);
            var shown = SchemeEditorJobsTests.ChooseFromContextMenu(name);
            RightClick(tree, modules);
            Assert.True(shown.IsCompleted, "the menu did not show");
            return shown.Result;
        }

        private static void RightClick(NTreeViewEx tree, NTreeNode node)
        {
            var point = tree.GetItemRect(node).Center;
            foreach (var handler in new[] { "OnMouseDown", "OnMouseUp" })
                SchemeEditorJobsTests.Invoke(tree, handler, new MouseEventArgs(MouseButtons.Right, 1, point.X, point.Y, 0));
        }

        internal static Control Find(Control screen, string name)
        {
            return MainWindow.Controls(screen).FirstOrDefault(item => item.Name == name);
        }

        /// <summary>
        /// The device that the user picks in the WPF selection window, which cannot show under Mono.
        /// </summary>
        internal sealed class PickedDevice : ISelectDeviceService
        {
            private readonly DeviceDescription _device;

            public PickedDevice(DeviceDescription device) => _device = device;

            public DeviceDescription AmongAllDevices(DeviceDescription selectedDevice) => _device;

            public DeviceDescription ByDeviceFamily(DeviceDescription deviceDescription, DeviceDescription connectedDevice) => _device;
        }

        internal static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
