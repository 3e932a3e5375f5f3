using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceRs485;
using Jalmenex.InterfaceRs485.Models;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ModbusDefinitions;
using Nevron.UI.WinForm.Controls;
using Ninject;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Views;
using Xunit;
using Xunit.Abstractions;

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// The variables jobs of the main window, run on a new pr200.24.5 project of the window that
    /// the composition root makes, as Program.Main does.
    /// </summary>
    public class VariablesJobsTests
    {
        private static void RunOnNewProject(Func<Form1, IKernel, DrawingDocument, Task> job)
        {
            MainWindow.Run(async (kernel, form) => await job(form, kernel, await MainWindow.NewProjectAsync(kernel, form)));
        }

        /// <summary>
        /// Runs the step on the first shown form of the type (a modal dialog the job opens) and
        /// closes it; what the step throws is thrown by the returned check.
        /// </summary>
        private static Action OnDialog<T>(Action<T> step, Func<T, bool> ready = null) where T : Form
        {
            Exception failure = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (_, _) =>
            {
                var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(item => item.Visible && ready?.Invoke(item) != false);
                if (dialog == null)
                {
                    return;
                }
                timer.Dispose();
                try
                {
                    step(dialog);
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
                dialog.Close();
            };
            timer.Start();
            return () =>
            {
                if (failure != null)
                {
                    ExceptionDispatchInfo.Capture(failure).Throw();
                }
            };
        }

        /// <summary>
        /// The dialog's page follows the presenter's current page, which is chosen when it loads.
        /// </summary>
        private static bool ShowsItsPage(VariablesManagerForm dialog)
        {
            return dialog.SelectedPage != null;
        }

        [Fact]
        public void VariablesTable_AddsRenamesAndDeletesVariables()
        {
            RunOnNewProject((form, _, project) =>
            {
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    var page = (VariablesPage)dialog.SelectedPage;
                    var add = page.VariablesCommands.First();
                    var grid = page.GetDataGrid();
                    add.PerformClick();
                    grid.Rows[grid.RowCount - 1].Cells["NameVariable"].Value = "Pump";
                    add.PerformClick();
                    var second = page.SelectedVariableDecorator.InfoVariable;
                    Assert.Contains(second, project.ManagerInfoVariables.GetVariables());
                    grid.ClearSelection();
                    grid.Rows[grid.RowCount - 1].Selected = true;
                    Program.CommandsManager.UpdateCommands();
                    page.VariablesCommands.ElementAt(2).PerformClick();
                    Assert.DoesNotContain(second, project.ManagerInfoVariables.GetVariables());
                    Assert.Equal(new[] { "Pump" }, grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells["NameVariable"].Value));
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);

                check();
                Assert.Equal(new[] { "Pump" }, project.ManagerInfoVariables.GetVariables()
                    .Where(item => item.MetaType == VariableMetaType.Ram && !item.IsEmpty).Select(item => item.NameVariable));
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void VariablesTable_OffersTheTypesOfAVariableAndConvertsItsValueToEach()
        {
            RunOnNewProject((form, _, project) =>
            {
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    var page = (VariablesPage)dialog.SelectedPage;
                    var grid = page.GetDataGrid();
                    page.VariablesCommands.First().PerformClick();
                    var variable = page.SelectedVariableDecorator.InfoVariable;
                    var offered = ((IEnumerable<ComboBoxItem>)((DataGridViewComboBoxColumn)grid.Columns["TypeVariable"]).DataSource)
                        .ToDictionary(item => (VariableType)item.Value, item => item.Name);
                    var values = new Dictionary<VariableType, Type>
                    {
                        { VariableType.Float32, typeof(float) }, { VariableType.UInt32, typeof(uint) }, { VariableType.BOOL, typeof(bool) }
                    };
                    Assert.Equal(values.Keys.OrderBy(type => type), offered.Keys.OrderBy(type => type));
                    foreach (var value in values)
                    {
                        grid.Rows[grid.RowCount - 1].Cells["TypeVariable"].Value = value.Key;
                        Assert.Equal(value.Key, variable.TypeVariable);
                        Assert.IsType(value.Value, variable.DefaultValue.Value);
                    }
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);

                check();
                Assert.Empty(MainWindow.Messages);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void VariablesTable_DeletesTheSelectedVariableFromItsRows()
        {
            RunOnNewProject((form, _, project) =>
            {
                foreach (var name in new[] { "Pump", "Setpoint" })
                    project.ManagerInfoVariables.Add(new VariableInfo(VariableType.Boolean) { NameVariable = name, OwnerUniqueId = project.UniqueId });
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    var page = (VariablesPage)dialog.SelectedPage;
                    var grid = page.GetDataGrid();
                    grid.ClearSelection();
                    grid.Rows.Cast<DataGridViewRow>().Single(row => (string)row.Cells["NameVariable"].Value == "Pump").Selected = true;
                    page.VariablesCommands.ElementAt(2).PerformClick();
                    Assert.Equal(new[] { "Setpoint" }, grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells["NameVariable"].Value)
                        .Where(name => !string.IsNullOrEmpty((string)name)));
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);

                check();
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// A key pressed in the table that has been opened before goes through its command keys.
        /// </summary>
        [Fact]
        public void VariablesTable_OpenedAgainTakesAKey()
        {
            RunOnNewProject((form, _, project) =>
            {
                for (var i = 0; i < 2; i++)
                {
                    var check = OnDialog<VariablesManagerForm>(dialog =>
                    {
                        var grid = ((VariablesPage)dialog.SelectedPage).GetDataGrid();
                        var message = Message.Create(grid.Handle, 0x100, (IntPtr)Keys.F2, IntPtr.Zero);
                        typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(dialog, new object[] { message, Keys.F2 });
                    }, ShowsItsPage);
                    form.Presenter.ShowVariablesTable(project, null);
                    check();
                }
                Assert.True(form.Enabled);
                return Task.CompletedTask;
            });
        }

        private static void Drag(NTreeViewEx tree, NTreeNode node, NTreeNode target)
        {
            var from = tree.GetItemRect(node);
            var to = tree.GetItemRect(target);
            foreach (var (handler, clicks, item) in new[] { ("OnMouseDown", 1, from), ("OnMouseMove", 0, to), ("OnMouseUp", 1, to) })
            {
                typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Left, clicks, item.X + 20, item.Y + 1, 0) });
            }
        }

        [Fact]
        public void VariablesList_MovesAVariableFromAnotherParentAndATopLevelNodeByDragAndDrop()
        {
            RunOnNewProject((form, _, project) =>
            {
                var manager = project.ManagerInfoVariables;
                var pump = new VariableInfo(VariableType.Boolean) { NameVariable = "Pump", OwnerUniqueId = project.UniqueId };
                var fan = new VariableInfo(VariableType.Boolean) { NameVariable = "Fan", OwnerUniqueId = project.UniqueId };
                manager.Add(pump);
                manager.Add(fan);
                manager.Add(new ServiceVariableInfo(new VariableDescription { Name = "Uptime", VariableType = VariableType.Boolean }, project.UniqueId));
                Assert.True(manager.Catalog.TryCreate("Насосы", VariableMetaType.Ram, null, null, out var section));
                manager.Catalog.VariableCreateLink(section, fan.UniqueId);
                form.Presenter.SetManagersToVariablePanel(manager);
                var tree = form.Presenter.VariablesPanelPresenter.View.VariablesView;
                // The panel of the list is made high enough to show every row.
                var panel = (Control)tree;
                while (!(panel is Nevron.UI.WinForm.Docking.NDockingPanel))
                {
                    panel = panel.Parent;
                }
                panel.Height = 800;
                NTreeNode Node(BaseVariableInfo variable) => tree.Nodes.SelectMany(root => root.GetAllChildTreeNodes())
                    .Single(node => node.Tag == variable);
                var pumpNode = Node(pump);
                var fanNode = Node(fan);
                Assert.NotSame(pumpNode.Parent, fanNode.Parent);

                Drag(tree, fanNode, pumpNode);

                Assert.Same(pumpNode.Parent, fanNode.Parent);
                Assert.Equal(pumpNode.Index - 1, fanNode.Index);

                var roots = tree.Nodes.ToList();
                Assert.True(roots.Count > 1);
                Drag(tree, roots.Last(), roots.First());

                Assert.Equal(roots.Take(roots.Count - 1).Prepend(roots.Last()), tree.Nodes);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Mono's file dialog, which the program's save and open dialogs show, is answered with
        /// the file and its accept button.
        /// </summary>
        private static Action OnFileDialog(string fileName) =>
            OnDialog<Form>(dialog =>
            {
                var controls = MainWindow.Controls(dialog).ToList();
                controls.OfType<ComboBox>().First(box => box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                ((Button)dialog.AcceptButton).PerformClick();
            }, dialog => MainWindow.Controls(dialog).Any(control => control.GetType().Name == "MWFFileView"));

        [Fact]
        public void VariablesTable_ExportsVariablesToCsvAndImportsThemBack()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".csv");
            RunOnNewProject((form, _, project) =>
            {
                var manager = project.ManagerInfoVariables;
                var pump = new VariableInfo(VariableType.Boolean) { NameVariable = "Pump", OwnerUniqueId = project.UniqueId };
                manager.Add(pump);
                var count = new VariableInfo(VariableType.UInt32) { NameVariable = "Count", OwnerUniqueId = project.UniqueId };
                count.DefaultValue.Value = 70000u;
                manager.Add(count);
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    var page = (VariablesPage)dialog.SelectedPage;
                    var saved = OnFileDialog(file);
                    page.VariablesCommands.ElementAt(3).PerformClick();
                    saved();
                    Assert.Contains("Pump", System.IO.File.ReadAllText(file));

                    manager.Remove(pump);
                    manager.Remove(count);
                    var opened = OnFileDialog(file);
                    // The True or False written for a Boolean is read back without a warning,
                    // which the runner would answer No, leaving the file unread.
                    page.VariablesCommands.ElementAt(4).PerformClick();
                    opened();
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);

                check();
                var imported = manager.GetVariables().Single(item => item.NameVariable == "Pump");
                Assert.NotSame(pump, imported);
                Assert.Equal(VariableType.Boolean, imported.TypeVariable);
                imported = manager.GetVariables().Single(item => item.NameVariable == "Count");
                Assert.Equal(VariableType.UInt32, imported.TypeVariable);
                Assert.Equal(70000u, imported.DefaultValue.Value);
                return Task.CompletedTask;
            });
            System.IO.File.Delete(file);
        }

        [Fact]
        public void VariablesTable_ImportsAnArrayWhoseTypeIsWrittenInLowerCase()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".csv");
            System.IO.File.WriteAllLines(file, new[]
            {
                "VariableName;VariableType;IsRetain;DefaultValue;Comment;MetaType;CatalogPath",
                "Name;Type;Retain;Value;Comment;MetaType;Folder",
                "Levels;long [0..1];No;;;Ram;",
                "Levels[0];Long;No;5;;Ram;",
                "Levels[1];Long;No;7;;Ram;",
            });
            RunOnNewProject((form, _, project) =>
            {
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    var opened = OnFileDialog(file);
                    ((VariablesPage)dialog.SelectedPage).VariablesCommands.ElementAt(4).PerformClick();
                    opened();
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);

                check();
                var array = project.ManagerInfoVariables.GetVariables().OfType<IArrayVariableInfo>().Single(item => item.NameVariable == "Levels");
                Assert.Equal(VariableType.UInt32, array.ArrayType.ElementType);
                return Task.CompletedTask;
            });
            System.IO.File.Delete(file);
        }

        /// <summary>
        /// A file that holds a name of the table is imported when its warning is answered Yes; the
        /// table is closed once the name is changed.
        /// </summary>
        [Fact]
        public void VariablesTable_MarksAnImportedNameThatTheTableHolds()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".csv");
            MainWindow.Run(async (kernel, form) =>
            {
                var project = await MainWindow.NewProjectAsync(kernel, form);
                project.ManagerInfoVariables.Add(new VariableInfo(VariableType.Boolean) { NameVariable = "Pump", OwnerUniqueId = project.UniqueId });
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    var page = (VariablesPage)dialog.SelectedPage;
                    var saved = OnFileDialog(file);
                    page.VariablesCommands.ElementAt(3).PerformClick();
                    saved();
                    var opened = OnFileDialog(file);
                    page.VariablesCommands.ElementAt(4).PerformClick();
                    opened();

                    var names = page.GetDataGrid().Rows.Cast<DataGridViewRow>().Select(row => row.Cells["NameVariable"])
                        .Where(cell => (string)cell.Value == "Pump").ToList();
                    try
                    {
                        Assert.Equal(2, names.Count);
                        Assert.All(names, cell => Assert.Equal(Properties.Resources.NameVariableIsAlreadyUsed, cell.ErrorText));
                        dialog.Close();
                        Assert.True(dialog.Visible);
                    }
                    finally
                    {
                        names.Skip(1).Select((cell, index) => cell.Value = "Pump" + (index + 2)).ToList();
                    }
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);

                check();
            }, onDialog: dialog =>
            {
                if (dialog.GetType().Name != "MessageBoxForm" || !Application.OpenForms.OfType<VariablesManagerForm>().Any()
                    || !MainWindow.Controls(dialog).OfType<Button>().Any(button => button.DialogResult == DialogResult.Yes))
                    return false;
                dialog.DialogResult = DialogResult.Yes;
                return true;
            });
            System.IO.File.Delete(file);
        }

        /// <summary>
        /// Runs the step on the device's page of the remote devices in the variables table, shown
        /// and painted, its commands updated as the window does when it is idle.
        /// </summary>
        private static void OnRemotePage(Form1 form, DrawingDocument project, Jalmenex.ExternalInterfaces.Interfaces.IModbusDevice device,
            Action<VariablesRemoteDevicePage> step)
        {
            var check = OnDialog<VariablesManagerForm>(dialog =>
            {
                var presenter = (ManagerVariablesPresenter)typeof(VariablesManagerForm)
                    .GetField("_presenter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                var page = presenter.Pages.OfType<VariablesRemoteDevicePage>().Single(item => item.DeviceUniqueId == device.UniqueId);
                presenter.CurrentPage = page;
                var grid = page.GetDataGrid();
                using (var bitmap = new System.Drawing.Bitmap(grid.Width, grid.Height))
                    grid.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, grid.Width, grid.Height));
                Program.CommandsManager.UpdateCommands();
                step(page);
            }, ShowsItsPage);
            form.Presenter.ShowVariablesTable(project, null);

            check();
        }

        /// <summary>
        /// Adds a variable on the device's page of the remote devices in the variables table, as
        /// its first command does, and gives the project's variable made for it.
        /// </summary>
        private static RemoteNetworkVariableInfo AddRemoteVariable(Form1 form, DrawingDocument project, Jalmenex.ExternalInterfaces.Interfaces.IModbusDevice device)
        {
            var before = project.ManagerInfoVariables.GetVariables().ToList();
            OnRemotePage(form, project, device, page => page.VariablesCommands.First().PerformClick());
            return project.ManagerInfoVariables.GetVariables().OfType<RemoteNetworkVariableInfo>()
                .Single(item => item.GroupName == device.GetGroupName() && !before.Contains(item));
        }

        /// <summary>
        /// The RS-485 network of the relay with one device of the mode given (the relay takes the
        /// other), as a saved project brings them.
        /// </summary>
        private static Rs485DeviceModel AddRs485Device(IKernel kernel, string name, Rs485Mode mode)
        {
            var device = new Rs485DeviceModel(new Rs485DeviceSnapshot(Guid.NewGuid(), 2, name, mode, 1,
                string.Empty, false, false, Enumerable.Empty<Rs485VariableModel>()), new Rs485DevicePresenterFactory());
            kernel.Get<IProjectSettingsModelRepository>().Add(new InterfaceRs485Model(new Rs485InterfaceSnapshot(Guid.NewGuid(), 2,
                new[] { device }, string.Empty, string.Empty, 1, mode == Rs485Mode.Slave ? Rs485Mode.Master : Rs485Mode.Slave,
                Rs485Protocol.Madm, Rs485Speed.Bps9600, Rs485StopBitsCount.One, Rs485Parity.None, Rs485DataBits.Eight, 1000, false),
                new InterfaceRs485PresenterFactory()));
            return device;
        }

        /// <summary>
        /// The variables added on the remote device's page, named, typed and placed at the
        /// registers given.
        /// </summary>
        private static RemoteNetworkVariableInfo[] AddRemoteVariables(Form1 form, DrawingDocument project,
            Jalmenex.ExternalInterfaces.Interfaces.IModbusDevice device, params (string Name, VariableType Type, uint Register)[] variables)
        {
            return variables.Select(item =>
            {
                var variable = AddRemoteVariable(form, project, device);
                variable.NameVariable = item.Name;
                variable.TypeVariable = item.Type;
                variable.VariableModel.Register = item.Register;
                return variable;
            }).ToArray();
        }

        /// <summary>
        /// The slave Boiler of the relay as Modbus master on RS-485, with BoilerTemp (register 10)
        /// and BoilerOn (register 3).
        /// </summary>
        private static RemoteNetworkVariableInfo[] AddBoiler(Form1 form, IKernel kernel, DrawingDocument project) =>
            AddRemoteVariables(form, project, AddRs485Device(kernel, "Boiler", Rs485Mode.Slave),
                ("BoilerTemp", VariableType.Boolean, 10), ("BoilerOn", VariableType.Boolean, 3));

        /// <summary>
        /// Drags the variable from the variables list onto the scheme with the pointer at the point
        /// of the scheme, as the system's drag loop hands it to the scheme's drop tool; the block
        /// dropped.
        /// </summary>
        private static Element DropVariable(DrawingView view, BaseVariableInfo variable, Nevron.GraphicsCore.NPointF point)
        {
            var device = view.SceneToDevice.TransformPoint(point);
            Cursor.Position = view.PointToScreen(new System.Drawing.Point((int)device.X, (int)device.Y));
            var tool = view.Controller.Tools.OfType<NMyDragDropTargetTool>().Single();
            var args = new DragEventArgs(new DataObject(new NTreeNode { Tag = variable }), 0, 0, 0, DragDropEffects.Move, DragDropEffects.None);
            Assert.True(tool.ProcessDragEnter(args) && tool.ProcessDragOver(args) && tool.ProcessDragDrop(args));
            return view.Selection.Nodes.OfType<Element>().Single();
        }

        /// <summary>
        /// The simulation entered, run before and after the step (inputs clicked on, values set)
        /// and left: the variables after each run, true where not zero.
        /// </summary>
        private static async Task<bool[][]> SimulateAsync(Form1 form, DrawingView view, Action step, params IVariableDescriptor[] variables)
        {
            await form.Presenter.SwitchSimulationMode(form);
            Assert.True(view.IsEnabledSimulator);
            var values = new List<bool[]>();
            foreach (var run in new[] { () => { }, step })
            {
                run();
                await view.RunSimulateStep();
                await view.RunSimulateStep();
                values.Add(variables.Select(item => (BaseVariable)view.GetSimulatorService().GetVariable(item))
                    .Select(item => VariableValueConverter.Instance.ConvertFrom(item.ValueSimulator, item.Template.ValueType).Any(value => value != 0)).ToArray());
            }
            await form.Presenter.SwitchSimulationMode(form);
            Assert.False(view.IsEnabledSimulator);
            return values.ToArray();
        }

        private static void Click(DrawingView view, Element input) =>
            input.OnMouseDown(new Nevron.Diagram.NMouseEventArgs(view, MouseButtons.Left, new Nevron.GraphicsCore.NPointF(), input));

        [Fact]
        public void LoraInterface_OfANewProjectHasADeviceThatTakesAVariableOfTheProject()
        {
            RunOnNewProject((form, _, project) =>
            {
                // A new project gets the interfaces that InterfaceModulesProxy loads by the class
                // names of the device description: the LoRa interface with its device.
                var device = form.Presenter.GetDevicesSortedBySlotNumber().SelectMany(slot => slot.Value)
                    .Single(item => item.GetInterfaceType() == InterfaceType.Lora);

                var variable = AddRemoteVariable(form, project, device);

                Assert.Same(device, variable.VariableModel.DeviceModelInfo);
                Assert.Contains(variable.VariableModel, device.GetDeviceVariables());
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// The LoRa device's page shows the device's variables and one empty row, as the RS-485
        /// device's page does, while variables are added (typed into the empty row and by the
        /// command), renamed and deleted there.
        /// </summary>
        [Fact]
        public void LoraDevice_PageShowsItsVariablesAndOneEmptyRow()
        {
            RunOnNewProject((form, _, project) =>
            {
                var device = form.Presenter.GetDevicesSortedBySlotNumber().SelectMany(slot => slot.Value)
                    .Single(item => item.GetInterfaceType() == InterfaceType.Lora);
                OnRemotePage(form, project, device, page =>
                {
                    var grid = page.GetDataGrid();
                    string[] Names() => grid.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[0].Value).ToArray();
                    Assert.Equal(new string[] { null }, Names());
                    grid.CurrentCell = grid.Rows[0].Cells[0];
                    grid.BeginEdit(false);
                    grid.EditingControl.Text = "Pump";
                    grid.EndEdit();
                    page.VariablesCommands.First().PerformClick();
                    grid.Rows[0].Cells[0].Value = "Flow";
                    grid.CurrentCell = grid.Rows[1].Cells[0];
                    page.GetContextMenuCommands().ElementAt(2).PerformClick();
                    Assert.Equal(new[] { "Flow", null }, Names());
                });
                Assert.Equal(new[] { "Flow" }, device.GetDeviceVariables().Select(item => item.Name));
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// With the LoRa device and an RS-485 slave with a variable, the table has two remote device
        /// pages; one of them disposed, the other still paints its variable's name.
        /// </summary>
        [Fact]
        public void RemoteDevicePages_OneDisposed_TheOtherStillPaints()
        {
            RunOnNewProject((form, kernel, project) =>
            {
                var device = AddRs485Device(kernel, "Насос", Rs485Mode.Slave);
                AddRemoteVariable(form, project, device);
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    var presenter = (ManagerVariablesPresenter)typeof(VariablesManagerForm)
                        .GetField("_presenter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                    var pages = presenter.Pages.OfType<VariablesRemoteDevicePage>().ToList();
                    Assert.Equal(2, pages.Count);
                    var page = pages.Single(item => item.DeviceUniqueId == device.UniqueId);
                    pages.Single(item => item != page).Dispose();
                    presenter.CurrentPage = page;
                    var grid = page.GetDataGrid();
                    using (var bitmap = new System.Drawing.Bitmap(grid.Width, grid.Height))
                        grid.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, grid.Width, grid.Height));
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);

                check();
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Space on a remote device page whose grid has no current cell is left to the page.
        /// </summary>
        [Fact]
        public void RemoteDevicePages_SpaceWithNoCurrentCellIsNotTaken()
        {
            RunOnNewProject((form, kernel, project) =>
            {
                OnRemotePage(form, project, AddRs485Device(kernel, "Насос", Rs485Mode.Slave), page =>
                {
                    page.GetDataGrid().CurrentCell = null;
                    var arguments = new object[] { new Message(), Keys.Space };
                    Assert.False((bool)typeof(VariablesRemoteDevicePage).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(page, arguments));
                });
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// A copy asked for through the page's interface (as a duplicated catalog section asks for
        /// each of its variables) is of the variable whose id is given, not of the current row.
        /// </summary>
        [Fact]
        public void RemoteDevicePages_CopyTheVariableAskedForNotTheCurrentOne()
        {
            RunOnNewProject((form, kernel, project) =>
            {
                var device = AddRs485Device(kernel, "Насос", Rs485Mode.Slave);
                var variables = AddRemoteVariables(form, project, device, ("Flow", VariableType.Boolean, 3), ("Level", VariableType.Boolean, 10));
                OnRemotePage(form, project, device, page =>
                {
                    var grid = page.GetDataGrid();
                    grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(row => (string)row.Cells[0].Value == "Flow").Cells[0];
                    Assert.True(((IVariablesTablePage)page).TryCopyVariable(variables[1].UniqueId, out var copyId));
                    Assert.StartsWith("Level", page.PageVariables.Single(item => item.UniqueId == copyId).NameVariable);
                });
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// A variable of the LoRa device whose name cell is being edited (a right click on the
        /// current row starts its edit under Mono) is deleted from the row's menu with no message.
        /// </summary>
        [Fact]
        public void LoraDevice_VariableWhoseNameIsEditedIsDeletedFromItsMenu()
        {
            RunOnNewProject((form, _, project) =>
            {
                var device = form.Presenter.GetDevicesSortedBySlotNumber().SelectMany(slot => slot.Value)
                    .Single(item => item.GetInterfaceType() == InterfaceType.Lora);
                var variable = AddRemoteVariable(form, project, device);
                OnRemotePage(form, project, device, page =>
                {
                    var grid = page.GetDataGrid();
                    grid.CurrentCell = grid.Rows[0].Cells[0];
                    Assert.True(grid.BeginEdit(false));
                    page.GetContextMenuCommands().ElementAt(2).PerformClick();
                });
                Assert.Empty(MainWindow.Messages);
                Assert.Empty(device.GetDeviceVariables());
                Assert.DoesNotContain(variable, project.ManagerInfoVariables.GetVariables());
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// The relay as Modbus master on RS-485 with a slave device, as a saved project brings
        /// them (the devices of a network are added in the RS-485 module's own views): a variable
        /// added on the device's tab of the remote devices page joins the project, and is renamed
        /// and deleted there.
        /// </summary>
        [Fact]
        public void Rs485Master_HasASlaveDeviceWhoseVariableIsAddedRenamedAndDeletedInTheTable()
        {
            RunOnNewProject((form, kernel, project) =>
            {
                var device = AddRs485Device(kernel, "Насос", Rs485Mode.Slave);

                var variable = AddRemoteVariable(form, project, device);

                Assert.Same(project, form.GetProjectDocument());
                Assert.Contains(variable.VariableModel, device.GetDeviceVariables());
                OnRemotePage(form, project, device, page =>
                {
                    var row = page.GetDataGrid().Rows[0];
                    row.Cells[0].Value = "Flow";
                    Assert.Equal("Flow", variable.NameVariable);
                    page.GetDataGrid().CurrentCell = row.Cells[0];
                    page.GetContextMenuCommands().ElementAt(2).PerformClick();
                    Assert.DoesNotContain(page.GetDataGrid().Rows.Cast<DataGridViewRow>(), item => (string)item.Cells[0].Value == "Flow");
                });
                Assert.Empty(device.GetDeviceVariables());
                Assert.DoesNotContain(variable, project.ManagerInfoVariables.GetVariables());
                return Task.CompletedTask;
            });
        }

        private static IDataObject _dragData;
        private static DragDropEffects _dragAllowed;

        private static bool TakeDrag(object data, DragDropEffects allowedEffects, ref DragDropEffects __result)
        {
            _dragData = (IDataObject)data;
            _dragAllowed = allowedEffects;
            __result = DragDropEffects.None;
            return false;
        }

        /// <summary>
        /// The program that the window compiles from the document: its count of instructions.
        /// </summary>
        private static async Task<long> CompiledInstructionsAsync(Form1 form, DrawingDocument document)
        {
            var compiler = document.CreateCompiler((DrawingView)document.GetMainView(), true);
            Jalmenex.Compiling.ProgramItem compiled = null;
            compiler.CompletedAnalysis += (_, item) => compiled = item;
            await form.Presenter.CancelCompilationTask();
            await form.Presenter.RunCompilerWithCancellation(compiler, CancellationToken.None);
            return compiled.Program.CurrentInstructionCount;
        }

        /// <summary>
        /// The drag that the list starts is handed to the scheme's drop tool as the system's drag
        /// loop hands it: dropped where the effect that the scheme asks is one the list allows; with
        /// Shift held it drops a block that writes the variable, and a second such block, once the
        /// replacing of the writer is answered yes, leaves the first without a variable. The blocks
        /// that read and write the variable, saved and opened again,
        /// still read and write the variable and are its usages, and the retain variable's writer,
        /// which the compile takes as its variable's writer, stays in the program.
        /// </summary>
        [Fact]
        public void VariablesList_DragsAVariableOntoTheSchemeAsABlockThatReadsIt()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SchemeEditorJobsTests.SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var project = await MainWindow.NewProjectAsync(kernel, form);
                var pump = new VariableInfo(VariableType.Boolean) { NameVariable = "Pump", OwnerUniqueId = project.UniqueId, IsRetain = true };
                project.ManagerInfoVariables.Add(pump);
                form.Presenter.SetManagersToVariablePanel(project.ManagerInfoVariables);
                var list = form.Presenter.VariablesPanelPresenter;
                var tree = list.View.VariablesView;
                var from = tree.GetItemRect(tree.Nodes.SelectMany(root => root.GetAllChildTreeNodes()).Single(node => node.Tag == pump));
                var harmony = new HarmonyLib.Harmony(nameof(VariablesJobsTests));
                harmony.Patch(typeof(Control).GetMethod(nameof(Control.DoDragDrop)),
                    new HarmonyLib.HarmonyMethod(typeof(VariablesJobsTests).GetMethod(nameof(TakeDrag), BindingFlags.Static | BindingFlags.NonPublic)));
                try
                {
                    foreach (var (handler, x) in new[] { ("OnMouseDown", from.X + 20), ("OnMouseMove", -100) })
                    {
                        typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, from.Y + 1, 0) });
                    }
                }
                finally
                {
                    harmony.UnpatchAll(nameof(VariablesJobsTests));
                }
                var view = project.GetMainView();
                var tool = view.Controller.Tools.OfType<NMyDragDropTargetTool>().Single();
                var args = new DragEventArgs(_dragData, 0, 0, 0, _dragAllowed, DragDropEffects.None);

                Assert.True(tool.ProcessDragEnter(args) && tool.ProcessDragOver(args));
                Assert.NotEqual(DragDropEffects.None, args.Effect & args.AllowedEffect);
                Assert.True(tool.ProcessDragDrop(args));

                var element = view.Selection.Nodes.OfType<ElementVariable>().Single();
                Assert.Same(pump, element.GetVariableDescriptors().Single());
                list.SelectVariableNode(pump);
                Assert.Same(element, ((VariableReferenceFromDocument)list.View.RefencesView.Nodes.Cast<TreeNode>().Single().Tag).Element);
                args = new DragEventArgs(_dragData, DragDropVariableReferenceService.ShiftKey, 0, 0, _dragAllowed, DragDropEffects.None);
                Assert.True(tool.ProcessDragEnter(args) && tool.ProcessDragOver(args) && tool.ProcessDragDrop(args));
                var writer = view.Selection.Nodes.OfType<ElementVarSTORE>().Single();
                Assert.Same(pump, writer.GetVariableDescriptors().Single());
                Assert.True(tool.ProcessDragEnter(args) && tool.ProcessDragOver(args) && tool.ProcessDragDrop(args));
                Assert.Same(pump.WritingElement, view.Selection.Nodes.OfType<ElementVarSTORE>().Single());
                Assert.True(((BaseVariableInfo)writer.GetVariableDescriptors().Single()).IsEmpty);
                var instructions = await CompiledInstructionsAsync(form, project);

                await form.SerializationPresenter.SaveProject(project, true);
                await form.OpenProjectFileAsync(file);
                Assert.NotSame(project, form.GetProjectDocument());
                element = form.GetProjectDocument().ActiveLayer.Nodes.OfType<ElementVariable>().Single();
                pump = (VariableInfo)element.GetVariableDescriptors().Single();
                Assert.Equal("Pump", pump.NameVariable);
                list.SelectVariableNode(pump);
                Assert.Equal(new Element[] { element, pump.WritingElement },
                    list.View.RefencesView.Nodes.Cast<TreeNode>().Select(node => ((VariableReferenceFromDocument)node.Tag).Element));
                Assert.Equal(instructions, await CompiledInstructionsAsync(form, form.GetProjectDocument()));
            }, onDialog: dialog =>
            {
                if (!MainWindow.Controls(dialog).Any(item => item.Text == "String587"))
                    return false;
                dialog.DialogResult = DialogResult.Yes;
                return true;
            });
        }

        /// <summary>
        /// The relay as Modbus slave on RS-485, as a saved project brings it: a network variable
        /// added on the network page of the table takes a register of the device's network
        /// memory, and the table takes it with its bit.
        /// </summary>
        [Fact]
        public void Rs485Slave_TakesANetworkVariableAddedInTheTable()
        {
            RunOnNewProject((form, kernel, project) =>
            {
                var master = AddRs485Device(kernel, "Мастер", Rs485Mode.Master);
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    var presenter = (ManagerVariablesPresenter)typeof(VariablesManagerForm)
                        .GetField("_presenter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                    var page = presenter.Pages.OfType<VariablesNetworkPage>().Single();
                    presenter.CurrentPage = page;
                    page.VariablesCommands.First().PerformClick();

                    Assert.Single(master.GetDeviceVariables());
                    Assert.False(page.HasErrors(), string.Join("|", MainWindow.Messages));
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);

                check();
                Assert.Empty(MainWindow.Messages);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Network registers 0 to 3 with a one-register variable at 1: the next address of a
        /// float, two registers, is 2, not 0, whose next register the variable holds.
        /// </summary>
        [Fact]
        public void NetworkAddress_OfAFloatIsTwoFreeRegisters()
        {
            var storage = new StorageDescription(new[] { new AddressOutside { AddressRegister = "0", Count = 4 } });
            var level = Rs485VariableModel.FromSnapshot(new Rs485VariableSnapshot(Guid.NewGuid(), "Level", VariableType.UInt16, 1, 1, 0,
                default, default, Guid.Empty, Guid.Empty, Guid.Empty, string.Empty, Guid.Empty, null), Rs485Mode.Slave);

            Assert.True(new ApplicationLayer.VariablesTable.GetNextNetworkAddressService().GetNextAddress(new[] { storage }, new[] { level }, VariableType.Float, out var register, out _));
            Assert.Equal(2u, register);
        }

        /// <summary>
        /// The relay's own network registers 0 to 3 with a one-register variable at 1: the free
        /// address that the network variables page gives a float is 2, not 0.
        /// </summary>
        [Fact]
        public void NetworkAddress_OfAFloatOnThePageIsTwoFreeRegisters()
        {
            var storage = new StorageDescription(new[] { new AddressOutside { AddressRegister = "0", Count = 4 } });

            Assert.True(new ApplicationLayer.GetFreeModbusAddressService().GetForSelfDevice(VariableType.Float,
                new[] { new ApplicationLayer.BoundaryDataObjects.NetworkVariableData(1, 0, 1, VariableType.UInt16) }, new[] { storage }, out var register, out _));
            Assert.Equal(2u, register);
        }

        /// <summary>
        /// The variables list, shown from the View menu, is narrowed by its filter, which its
        /// button, enabled while a filter is set, clears; the title of the usages follows the
        /// selection, and several variables selected have none.
        /// </summary>
        [Fact]
        public void VariablesList_ClearsItsFilterByItsButtonAndItsTitleFollowsTheSelection()
        {
            RunOnNewProject(async (form, _, project) =>
            {
                var variables = new[] { "Level", "Alarm" }.Select(name => new VariableInfo(VariableType.Boolean) { NameVariable = name, OwnerUniqueId = project.UniqueId }).ToList();
                variables.ForEach(project.ManagerInfoVariables.Add);
                var menu = MainWindow.Controls(form).OfType<NMenuBar>().SelectMany(bar => bar.Items.OfType<ToolStripDropDownItem>())
                    .Single(item => item.Text == SchemeEditorJobsTests.Field<NCommand>(form, "viewCommand").Properties.Text);
                menu.ShowDropDown();
                menu.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == Properties.Resources.Variables).PerformClick();
                menu.HideDropDown();
                var list = form.Presenter.VariablesPanelPresenter;
                var view = (Control)list.View;
                Assert.True(await MainWindow.Until(() => view.Visible));
                var filter = MainWindow.Controls(view).OfType<TextBox>().Single();
                var clear = MainWindow.Controls(view).OfType<Button>().Single();
                IEnumerable<string> Shown() => list.View.VariablesView.Nodes.SelectMany(root => root.GetAllChildTreeNodes())
                    .Where(node => node.Tag is BaseVariableInfo && node.Visible).Select(node => node.Text);

                filter.Text = "Le";
                Assert.Equal(new[] { "Level" }, Shown());
                clear.PerformClick();
                Assert.Equal(string.Empty, filter.Text);
                Assert.Equal(new[] { "Level", "Alarm" }, Shown());
                Assert.False(clear.Enabled);

                var title = MainWindow.Controls(view).OfType<Label>().Single();
                list.SelectVariableNode(variables[0]);
                Assert.Equal(Properties.Resources.VariableReferencesListTitle, title.Text);
                list.View.VariablesView.Nodes.SelectMany(root => root.GetAllChildTreeNodes()).Single(node => node.Tag == variables[1]).Selected = true;
                Assert.Equal(string.Empty, title.Text);
            });
        }

        /// <summary>
        /// A variable renamed and retyped in the table is renamed in the variables list and on the
        /// scheme's blocks that read and write it, whose texts show the new name and whose ports
        /// take the new type; once the project has closed, its variables reach its blocks no more.
        /// </summary>
        [Fact]
        public void VariablesTable_RenamesAndRetypesAVariableInTheListAndOnItsBlock()
        {
            RunOnNewProject(async (form, _, project) =>
            {
                var alarm = new VariableInfo(VariableType.Boolean) { NameVariable = "Alarm", OwnerUniqueId = project.UniqueId };
                project.ManagerInfoVariables.Add(alarm);
                var element = VariableElementFactory.Instance.CreateVariableElement(alarm, false, new Nevron.GraphicsCore.NPointF(100, 100));
                project.ActiveLayer.AddChild(element);
                var writer = VariableElementFactory.Instance.CreateVariableElement(alarm, true, new Nevron.GraphicsCore.NPointF(100, 150));
                project.ActiveLayer.AddChild(writer);
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    var row = ((VariablesPage)dialog.SelectedPage).GetDataGrid().Rows.Cast<DataGridViewRow>()
                        .Single(item => (string)item.Cells["NameVariable"].Value == "Alarm");
                    row.Cells["NameVariable"].Value = "AlarmHi";
                    row.Cells["TypeVariable"].Value = VariableType.Float32;
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);
                check();

                var tree = form.Presenter.VariablesPanelPresenter.View.VariablesView;
                Assert.Equal("AlarmHi", tree.Nodes.SelectMany(root => root.GetAllChildTreeNodes()).Single(node => node.Tag == alarm).Text);
                Assert.Equal("AlarmHi", element.Title);
                Assert.All(new[] { element, writer }, block =>
                    Assert.Equal("AlarmHi", ((Nevron.Diagram.NTextPrimitive)block.Primitives.GetChildByName(Factories.ElementBuilder.TitlePrimitiveName)).Text));
                Assert.All(element.Ports.OfType<PortConnection>(), port => Assert.Equal(VariableType.Float32, port.TypeLine.DataType));

                Assert.True(await form.CloseAllDocuments());
                alarm.NameVariable = "Other";
                Assert.Equal("AlarmHi", element.Title);
            });
        }

        /// <summary>
        /// The variables table of a relay of containers version 2 (from a device packet) opens the
        /// panel of the network variables' mapping parameters beside it: the network variable
        /// selected on the network page shows its parameter there, a name typed there is kept, and
        /// the panel moves with the table and closes with it.
        /// </summary>
        [Fact]
        public void NetworkVariablesPanel_ShowsTheParameterOfTheSelectedVariableBesideTheTable()
        {
            using var packet = StJobsTests.InstallStDevice();
            ExtensionPanelView panel = null;
            MainWindow.Run(async (kernel, form) =>
            {
                var project = await MainWindow.NewProjectAsync(kernel, form, StJobsTests.StDevice);
                var master = new Rs485DeviceModel(new Rs485DeviceSnapshot(Guid.NewGuid(), 2, "Мастер", Rs485Mode.Master, 1,
                    string.Empty, false, false, Enumerable.Empty<Rs485VariableModel>()), new Rs485DevicePresenterFactory());
                kernel.Get<IProjectSettingsModelRepository>().Add(new InterfaceRs485Model(new Rs485InterfaceSnapshot(Guid.NewGuid(), 2,
                    new[] { master }, string.Empty, string.Empty, 1, Rs485Mode.Slave, Rs485Protocol.Madm, Rs485Speed.Bps9600,
                    Rs485StopBitsCount.One, Rs485Parity.None, Rs485DataBits.Eight, 1000, false), new InterfaceRs485PresenterFactory()));
                var parameters = kernel.Get<ProgramRelayFBD.DomainLayer.ContainersVer2.IMappingParameterRepository>();
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    panel = Application.OpenForms.OfType<ExtensionPanelView>().Single();
                    Assert.True(panel.Visible);
                    Assert.Same(dialog, panel.Owner);
                    var presenter = (ManagerVariablesPresenter)typeof(VariablesManagerForm)
                        .GetField("_presenter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                    var page = presenter.Pages.OfType<VariablesNetworkPage>().Single();
                    presenter.CurrentPage = page;
                    page.VariablesCommands.First().PerformClick();
                    page.VariablesCommands.First().PerformClick();
                    var variables = page.PageVariables.ToList();
                    var grid = MainWindow.Controls(panel).OfType<PropertyGrid>().Single();
                    Assert.Equal(variables[1].UniqueId, ((MappingParameterViewModel)grid.SelectedObject).VariableUId);

                    page.SetCurrentVariable(variables[0]);
                    var shown = (MappingParameterViewModel)grid.SelectedObject;
                    Assert.Equal(variables[0].UniqueId, shown.VariableUId);
                    TypeDescriptor.GetProperties(shown)[nameof(MappingParameterViewModel.Name)].SetValue(shown, "Давление");
                    Assert.Equal("Давление", parameters.LoadByVariableUniqueId(variables[0].UniqueId).Name);

                    dialog.Location = new System.Drawing.Point(dialog.Left + 40, dialog.Top + 30);
                    Assert.True(panel.Left == dialog.Bounds.Right && panel.Top > dialog.Top, $"{panel.Bounds} beside {dialog.Bounds}");
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);

                check();
                Assert.True(panel.IsDisposed);
                Assert.Empty(MainWindow.Messages);
            }, MainWindow.JoinStModule);
        }

        [Fact]
        public void VariablesList_FindsTheUsagesOfAVariable()
        {
            RunOnNewProject((form, _, project) =>
            {
                var pump = new VariableInfo(VariableType.Boolean) { NameVariable = "Pump", OwnerUniqueId = project.UniqueId };
                project.ManagerInfoVariables.Add(pump);
                // An element on the scheme that reads the variable, linked to it by the program's
                // service as the reading elements are.
                var element = VariableElementFactory.Instance.CreateElementByVariableInfo(pump, false);
                project.ActiveLayer.AddChild(element);
                ElementLoadService.Instance.LinkVariableDescriptorWithElement(pump, element, "VariableDescriptor");
                var list = form.Presenter.VariablesPanelPresenter;

                list.SelectVariableNode(pump);

                var usage = list.View.RefencesView.Nodes.Cast<TreeNode>().Single();
                Assert.Same(element, ((VariableReferenceFromDocument)usage.Tag).Element);
                Assert.Equal("Pump", usage.Text);

                // Going to the usage scrolls the scheme to the element, placed out of sight.
                element.Translate(3000, 2000);
                var view = project.GetMainView();
                list.ScrollToReference(usage);

                Assert.True(view.ScrollOffset.X > 2000 && view.ScrollOffset.Y > 1000, view.ScrollOffset.ToString());
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// The slave's variables dragged onto the scheme: BoilerTemp on a free place makes a block
        /// that reads it, BoilerOn on input I1's output a block that writes it, joined to I1, with
        /// no message; saved and opened again, the blocks keep their variables and the line.
        /// </summary>
        [Fact]
        public void NetworkVariables_DroppedOnTheSchemeAreSavedAndOpenedAgain()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SchemeEditorJobsTests.SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var project = await MainWindow.NewProjectAsync(kernel, form);
                var boiler = AddBoiler(form, kernel, project);
                var view = (DrawingView)project.GetMainView();
                var input = project.ActiveLayer.Nodes.OfType<ElementInput>().First();
                Assert.IsType<ElementNetReading>(DropVariable(view, boiler[0], new Nevron.GraphicsCore.NPointF(100, 100)));
                Assert.IsType<ElementNetWriting>(DropVariable(view, boiler[1], SimulationJobsTests.Port(input, PortType.Output).Location));
                Assert.Empty(MainWindow.Messages);

                await form.SerializationPresenter.SaveProject(project, true);
                await form.OpenProjectFileAsync(file);
                Assert.NotSame(project, form.GetProjectDocument());
                var layer = form.GetProjectDocument().ActiveLayer;
                Assert.Equal("BoilerTemp", ((BaseVariableInfo)layer.Nodes.OfType<ElementNetReading>().Single(item => item is not ElementNetWriting).GetVariableDescriptors().Single()).NameVariable);
                var writer = layer.Nodes.OfType<ElementNetWriting>().Single();
                Assert.Same(writer, ((BaseVariableInfo)writer.GetVariableDescriptors().Single()).WritingElement);
                var line = layer.Nodes.OfType<Connector>().Single();
                Assert.Equal(new object[] { writer, layer.Nodes.OfType<ElementInput>().First() }, new[] { line.StartPlug.InwardPort.Shape, line.EndPlug.InwardPort.Shape });
            });
        }

        /// <summary>
        /// BoilerOn of the slave, a bit, written from I1: the compiled block writes into the
        /// variable itself, with no copy of it made at the end of the cycle.
        /// </summary>
        [Fact]
        public void NetworkVariables_ABitOfTheSlaveIsWrittenStraightIntoItsVariable()
        {
            RunOnNewProject(async (form, kernel, project) =>
            {
                var boilerOn = AddBoiler(form, kernel, project)[1];
                var view = (DrawingView)project.GetMainView();
                var writer = (ElementNetWriting)DropVariable(view, boilerOn, SimulationJobsTests.Port(project.ActiveLayer.Nodes.OfType<ElementInput>().First(), PortType.Output).Location);

                var program = (await view.CreateUserPrograms(CancellationToken.None)).Program;

                Assert.Same(boilerOn.GetVariable(program), writer.GetVariable(program));
            });
        }

        /// <summary>
        /// Lamp read into Q1 and BoilerTemp of the RS-485 slave read beside it, their blocks
        /// dropped from the variables list and deleted: neither variable is used any more, and
        /// Edit → Undo makes the blocks their usages again.
        /// </summary>
        [Fact]
        public void VariablesList_ADeletedReadingBlockIsNoUsageTillTheDeleteIsUndone()
        {
            RunOnNewProject(async (form, kernel, project) =>
            {
                var lamp = new VariableInfo(VariableType.Boolean) { NameVariable = "Lamp", OwnerUniqueId = project.UniqueId };
                project.ManagerInfoVariables.Add(lamp);
                var boiler = AddBoiler(form, kernel, project);
                var view = (DrawingView)project.GetMainView();
                var reader = DropVariable(view, lamp, SimulationJobsTests.Port(project.ActiveLayer.Nodes.OfType<ElementOutput>().First(), PortType.Input).Location);
                DropVariable(view, boiler[0], new Nevron.GraphicsCore.NPointF(100, 100));
                view.Selection.MultiSelect(reader);
                var list = form.Presenter.VariablesPanelPresenter;

                await SchemeEditorJobsTests.Execute(form, "menuDeleteElement");
                list.SelectVariableNode(lamp);
                Assert.Empty(list.View.RefencesView.Nodes);
                Assert.False(lamp.IsUsedInProject || boiler[0].IsUsedInProject);

                await SchemeEditorJobsTests.Execute(form, "menuUndo");
                list.SelectVariableNode(lamp);
                Assert.Same(reader, ((VariableReferenceFromDocument)list.View.RefencesView.Nodes.Cast<TreeNode>().Single().Tag).Element);
                Assert.True(boiler[0].IsUsedInProject);
            });
        }

        /// <summary>
        /// Gate read into Q1 and written from I1, both blocks dropped from the variables list: Edit →
        /// Undo of the two drops leaves Gate used nowhere, and Edit → Redo makes the blocks its
        /// usages again.
        /// </summary>
        [Fact]
        public void VariablesList_AnUndoneDropIsNoUsageTillItIsRedone()
        {
            RunOnNewProject(async (form, kernel, project) =>
            {
                var gate = new VariableInfo(VariableType.Boolean) { NameVariable = "Gate", OwnerUniqueId = project.UniqueId };
                project.ManagerInfoVariables.Add(gate);
                var view = (DrawingView)project.GetMainView();
                var reader = DropVariable(view, gate, SimulationJobsTests.Port(project.ActiveLayer.Nodes.OfType<ElementOutput>().First(), PortType.Input).Location);
                var writer = DropVariable(view, gate, SimulationJobsTests.Port(project.ActiveLayer.Nodes.OfType<ElementInput>().First(), PortType.Output).Location);
                var list = form.Presenter.VariablesPanelPresenter;

                await SchemeEditorJobsTests.Execute(form, "menuUndo");
                await SchemeEditorJobsTests.Execute(form, "menuUndo");
                Assert.False(gate.IsUsedInProject);

                await SchemeEditorJobsTests.Execute(form, "menuRedo");
                await SchemeEditorJobsTests.Execute(form, "menuRedo");
                list.SelectVariableNode(gate);
                Assert.Equal(new Element[] { reader, writer },
                    list.View.RefencesView.Nodes.Cast<TreeNode>().Select(node => ((VariableReferenceFromDocument)node.Tag).Element));
                Assert.Same(writer, gate.WritingElement);
            });
        }

        /// <summary>
        /// REAL X written from I1 and Y read by a block dropped from the variables list, the saved
        /// project's reader double clicked and X chosen in its chooser: Y no longer counts the block,
        /// X counts it and its writer is linked with it, and the project is modified; Edit → Undo
        /// gives the block Y back, Edit → Redo X again.
        /// </summary>
        [Fact]
        public void VariablesList_AVariableChosenAgainForItsReaderTakesTheReaderFromTheOldOne()
        {
            VariableInfo x = null;
            MainWindow.Run(onDialog: dialog =>
            {
                if (dialog is not VariablesManagerForm chooser || dialog.DialogResult != DialogResult.None)
                    return false;
                ((VariablesPage)chooser.SelectedPage).SetCurrentVariable(x);
                dialog.DialogResult = DialogResult.OK;
                return true;
            }, job: async (kernel, form) =>
            {
                var project = await MainWindow.NewProjectAsync(kernel, form);
                x = new VariableInfo(VariableType.Float32) { NameVariable = "X", OwnerUniqueId = project.UniqueId };
                var y = new VariableInfo(VariableType.Float32) { NameVariable = "Y", OwnerUniqueId = project.UniqueId };
                project.ManagerInfoVariables.Add(x);
                project.ManagerInfoVariables.Add(y);
                var view = (DrawingView)project.GetMainView();
                var writer = DropVariable(view, x, SimulationJobsTests.Port(project.ActiveLayer.Nodes.OfType<ElementInput>().First(), PortType.Output).Location);
                var reader = (ElementVariable)DropVariable(view, y, new Nevron.GraphicsCore.NPointF(150, 150));
                project.IsModified = false;
                var device = view.SceneToDevice.TransformPoint(reader.Bounds.Center);
                var at = new System.Drawing.Rectangle((int)device.X, (int)device.Y, 0, 0);
                CommandsJobsTests.XClick(view, at, 1);
                CommandsJobsTests.XClick(view, at, 1);

                Assert.True(await MainWindow.Until(() => reader.GetVariableDescriptors().Single() == x));
                Assert.False(y.IsUsedInProject);
                Assert.Contains(writer, reader.GetLinkedElements());
                Assert.True(project.IsModified);
                await SchemeEditorJobsTests.Execute(form, "menuUndo");
                Assert.Same(reader, y.GetReadVariables().Single());
                Assert.Equal(new[] { writer }, x.GetReferences().Select(item => ((VariableReferenceFromDocument)item).Element));
                await SchemeEditorJobsTests.Execute(form, "menuRedo");
                Assert.Same(reader, x.GetReadVariables().Single());
                Assert.False(y.IsUsedInProject);
            });
        }

        /// <summary>
        /// Pass (True in the table) written from I1 and read into Q1: its writing block deleted,
        /// Q1 takes the table's value in the simulation, and Pass dropped on I3 writes it with no
        /// question whether to take it over.
        /// </summary>
        [Fact]
        public void VariablesList_AVariableWhoseWritingBlockIsDeletedIsReadFromTheTableAndTakesANewWriter()
        {
            RunOnNewProject(async (form, kernel, project) =>
            {
                MainWindow.JoinStModule(kernel);
                var pass = new VariableInfo(VariableType.Boolean) { NameVariable = "Pass", OwnerUniqueId = project.UniqueId };
                pass.DefaultValue.Value = true;
                project.ManagerInfoVariables.Add(pass);
                var view = (DrawingView)project.GetMainView();
                var inputs = project.ActiveLayer.Nodes.OfType<ElementInput>().ToArray();
                var output = project.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                var writer = DropVariable(view, pass, SimulationJobsTests.Port(inputs[0], PortType.Output).Location);
                DropVariable(view, pass, SimulationJobsTests.Port(output, PortType.Input).Location);
                view.Selection.SingleSelect(writer);

                await SchemeEditorJobsTests.Execute(form, "menuDeleteElement");
                Assert.Equal(new[] { new[] { true }, new[] { true } }, await SimulateAsync(form, view, () => { }, output.GetVariableDescriptors().Single()));
                writer = DropVariable(view, pass, SimulationJobsTests.Port(inputs[2], PortType.Output).Location);

                Assert.Same(writer, pass.WritingElement);
                Assert.Empty(MainWindow.Messages);
            });
        }

        /// <summary>
        /// I1 into the block that writes BoilerOn, the block that reads BoilerTemp into Q1: the
        /// scheme compiles, and in the simulation BoilerOn follows I1 and Q1 BoilerTemp.
        /// </summary>
        [Fact]
        public void NetworkVariables_OnTheSchemeCompileAndSimulate()
        {
            RunOnNewProject(async (form, kernel, project) =>
            {
                MainWindow.JoinStModule(kernel);
                var boiler = AddBoiler(form, kernel, project);
                var view = (DrawingView)project.GetMainView();
                var input = project.ActiveLayer.Nodes.OfType<ElementInput>().First();
                var output = project.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                DropVariable(view, boiler[1], SimulationJobsTests.Port(input, PortType.Output).Location);
                DropVariable(view, boiler[0], SimulationJobsTests.Port(output, PortType.Input).Location);

                Assert.NotEqual(0, await CompiledInstructionsAsync(form, project));
                var values = await SimulateAsync(form, view, () =>
                {
                    Click(view, input);
                    ((BaseVariable)view.GetSimulatorService().GetVariable(boiler[0])).Value = VariableValueConverter.Instance.ConvertFrom(1, VariableType.Boolean);
                }, boiler[1], output.GetVariableDescriptors().Single());
                Assert.Equal(new[] { new[] { false, false }, new[] { true, true } }, values);
                Assert.Empty(MainWindow.Messages);
            });
        }

        /// <summary>
        /// The relay's own network memory NetMem (register 1024, bit 0) written from I2 and read
        /// into Q2, and the LoRa device's FieldPump (513) written from I3 and FieldTemp (512) read
        /// into Q3, dropped on their pins: in the simulation Q2 follows I2, FieldPump I3.
        /// </summary>
        [Fact]
        public void NetworkMemoryAndLoraVariables_OnTheSchemeCompileAndSimulate()
        {
            RunOnNewProject(async (form, kernel, project) =>
            {
                MainWindow.JoinStModule(kernel);
                AddRs485Device(kernel, "Мастер", Rs485Mode.Master);
                var check = OnDialog<VariablesManagerForm>(dialog =>
                {
                    var presenter = (ManagerVariablesPresenter)typeof(VariablesManagerForm)
                        .GetField("_presenter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                    var page = presenter.Pages.OfType<VariablesNetworkPage>().Single();
                    presenter.CurrentPage = page;
                    page.VariablesCommands.First().PerformClick();
                }, ShowsItsPage);
                form.Presenter.ShowVariablesTable(project, null);
                check();
                var memory = project.ManagerInfoVariables.GetVariables().OfType<NetworkVariableInfo>().Single();
                memory.NameVariable = "NetMem";
                memory.TypeVariable = VariableType.Boolean;
                memory.VariableModel.Register = 1024;
                memory.VariableModel.Bit = 0;
                var lora = AddRemoteVariables(form, project, form.Presenter.GetDevicesSortedBySlotNumber().SelectMany(slot => slot.Value)
                    .Single(item => item.GetInterfaceType() == InterfaceType.Lora), ("FieldTemp", VariableType.Boolean, 512), ("FieldPump", VariableType.Boolean, 513));
                var view = (DrawingView)project.GetMainView();
                var inputs = project.ActiveLayer.Nodes.OfType<ElementInput>().ToArray();
                var outputs = project.ActiveLayer.Nodes.OfType<ElementOutput>().ToArray();
                DropVariable(view, memory, SimulationJobsTests.Port(inputs[1], PortType.Output).Location);
                DropVariable(view, memory, SimulationJobsTests.Port(outputs[1], PortType.Input).Location);
                DropVariable(view, lora[1], SimulationJobsTests.Port(inputs[2], PortType.Output).Location);
                DropVariable(view, lora[0], SimulationJobsTests.Port(outputs[2], PortType.Input).Location);

                Assert.NotEqual(0, await CompiledInstructionsAsync(form, project));
                var values = await SimulateAsync(form, view, () =>
                {
                    Click(view, inputs[1]);
                    Click(view, inputs[2]);
                }, outputs[1].GetVariableDescriptors().Single(), lora[1]);
                Assert.Equal(new[] { new[] { false, false }, new[] { true, true } }, values);
                Assert.Empty(MainWindow.Messages);
            });
        }
    }
}
