using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Microsoft.Win32;
using Ninject;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Views;
using Xunit;
using static ProgramRelayFBD.Tests.SchemeEditorJobsTests;

namespace ProgramRelayFBD.Tests
{
    public class CommandsJobsTests
    {
        private sealed class StartedProcesses : InfrastructureLayer.Adapters.IStartProcessService
        {
            public System.Collections.Generic.List<string> Files { get; } = new System.Collections.Generic.List<string>();

            public void StartProcess(string fileName, params string[] arguments) => Files.Add(fileName);
        }

        /// <summary>
        /// The language item lists the languages; German chosen is written to the user's key and
        /// the restart is offered and asked for, and the next start takes German from the key.
        /// </summary>
        [Fact]
        public void ALanguageChosenInTheMenuIsTheLanguageOfTheNextStart()
        {
            NCommand Language(PresentationLayer.Form1 form, string context) => Field<NCommand>(form, "commandLanguages").Commands.Cast<NCommand>()
                .Single(command => command.Properties.Text == Field<NCommandContext>(form, context).Properties.Text);
            try
            {
                var started = new StartedProcesses();
                MainWindow.Run(rebind: kernel => kernel.Rebind<InfrastructureLayer.Adapters.IStartProcessService>().ToConstant(started), job: async (kernel, form) =>
                {
                    Assert.True(Field<NCommand>(form, "commandLanguages").Properties.Visible);
                    Language(form, "menuGer").PerformClick();
                    Assert.Equal("de-DE", Registry.GetValue(NativeMethods.KeyUserData, "language", null));
                    Assert.Contains(string.Format(Properties.Resources.RestartAppOnSettingsChangesTemplate, Brand.Current.AppTitle),
                        Assert.Single(MainWindow.Messages));
                    // The restart answered yes closes the window and starts the program again.
                    form.RequestRestart();
                    Assert.True(await MainWindow.Until(() => started.Files.Count > 0));
                    Assert.Equal(Application.ExecutablePath, Assert.Single(started.Files));
                });
                // The next start takes the language from the key (a window started here in it would leave its
                // culture to the threads of the later tests).
                Assert.Equal("de-DE", ((CultureInfo)typeof(PresentationLayer.Form1).GetMethod("GetSelectedCulture",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null)).Name);
            }
            finally
            {
                Registry.CurrentUser.OpenSubKey(NativeMethods.KeyUserData.Substring(Registry.CurrentUser.Name.Length + 1), true)?.DeleteValue("language", false);
            }
        }
    
        /// <summary>
        /// The tool bar's convert-to-bit button, clicked on a pr200-24.2 scheme, puts a TO_BIT block
        /// where the page is then clicked.
        /// </summary>
        [Fact]
        public void TheConvertToBitButtonPlacesATO_BITBlock()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var document = await MainWindow.NewProjectAsync(kernel, form, "pr200-24.2");
                var view = (DrawingView)document.GetMainView();
                await Press(form, "nCommand49");
                Place(view, new NPointF(150, 50));
                Assert.Equal(FB.TO_BIT.ToString(), document.ActiveLayer.Nodes.OfType<ElementToBit>().Single().ToString());
            });
        }

        /// <summary>
        /// The execution order button of the tool bar shows the order of the outputs, while which
        /// the editing commands are off, and a second click hides it again and gives them back,
        /// the scheme left unmodified.
        /// </summary>
        [Fact]
        public void TheExecutionOrderButtonShowsTheOrderAndHidesItAgain()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var document = await MainWindow.NewProjectAsync(kernel, form, "pr200-24.2");
                var button = MainWindow.Controls(form).OfType<ToolStrip>().SelectMany(bar => bar.Items.OfType<ToolStripSplitButton>())
                    .Single(item => item.Text == Field<NCommand>(form, "commandOrderExecution").Properties.Text);
                Assert.True(await MainWindow.Until(() => button.Enabled));
                document.IsModified = false;
                button.PerformButtonClick();
                Assert.NotEmpty(DrawingDocument.GetLayerOrderExecution(document).Children(null));
                Assert.True(await MainWindow.Until(() => !Field<NCommand>(form, "nCommand49").Enabled));
                Assert.True(await MainWindow.Until(() => button.Enabled));
                button.PerformButtonClick();
                Assert.Null(DrawingDocument.GetLayerOrderExecution(document));
                Assert.False(document.IsModified);
                Assert.True(await MainWindow.Until(() => Field<NCommand>(form, "nCommand49").Enabled));
            });
        }

        /// <summary>
        /// The text button, then a click on the page, places a note there and switches the tool
        /// off; the note selected shows its properties in the property grid.
        /// </summary>
        [Fact]
        public void TheTextButtonPlacesANoteWhereThePageIsClicked()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var document = await MainWindow.NewProjectAsync(kernel, form, "pr200-24.2");
                var view = (DrawingView)document.GetMainView();
                await Press(form, "nCommand38");
                Click(view, new NPointF(150, 50));
                var note = document.ActiveLayer.Nodes.OfType<NTextShape>().Single();
                Assert.Equal(Properties.Resources.String193, note.Text);
                Assert.False(view.Controller.Tools.OfType<MyCreateTextTool>().Single().Enabled);
                Click(view, note.Bounds.Center);
                Assert.IsType<MyCreateTextTool.PropertyCommentShape>(Field<PropertyGrid>(form, "propertyGrid").SelectedObject);
            });
        }

        /// <summary>
        /// A note double clicked opens a text box over it; the text typed there and Enter make the
        /// note's text, the project is modified, and the text is kept after save and reopen.
        /// </summary>
        [Fact]
        public void ANoteDoubleClickedTakesTheTextTypedOverIt()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var document = await MainWindow.NewProjectAsync(kernel, form, "pr200-24.2");
                var view = (DrawingView)document.GetMainView();
                await Press(form, "nCommand38");
                Click(view, new NPointF(150, 50));
                var note = document.ActiveLayer.Nodes.OfType<NTextShape>().Single();
                await form.SerializationPresenter.SaveProject(document, true);
                Click(view, note.Bounds.Center);
                Invoke(view, "OnDoubleClick", EventArgs.Empty);
                var editor = view.Controls.OfType<TextBox>().Single();
                Assert.Equal(Properties.Resources.String193, editor.Text);
                editor.Text = "pump on at dawn";
                Invoke(editor, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Empty(view.Controls.OfType<TextBox>());
                Assert.Equal("pump on at dawn", note.Text);
                Assert.True(document.IsModified);
                await form.SerializationPresenter.SaveProject(document, true);
                await form.OpenProjectFileAsync(file);
                Assert.Empty(MainWindow.Messages);
                Assert.NotSame(document, form.GetProjectDocument());
                Assert.Equal("pump on at dawn", form.GetProjectDocument().ActiveLayer.Nodes.OfType<NTextShape>().Single().Text);
            });
        }

        /// <summary>
        /// A constant double clicked opens a text box over it; the value typed there and Enter make
        /// the constant's value, which the scheme shows, mark the project modified and make one step
        /// of the history, which Undo takes back, also from the property grid; a value that is no
        /// number is reported and leaves both as they were, and a value typed and Escape leave the
        /// constant as it was.
        /// </summary>
        [Fact]
        public void AConstantDoubleClickedTakesTheValueTypedOverIt()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var document = await MainWindow.NewProjectAsync(kernel, form, "pr200-24.2");
                var view = (DrawingView)document.GetMainView();
                await Press(form, "nCommand47");
                Place(view, new NPointF(150, 50));
                var constant = document.ActiveLayer.Nodes.OfType<ElementConstant>().Single();
                var title = (NTextPrimitive)constant.Primitives.GetChildByName("textTitle");
                var device = view.SceneToDevice.TransformPoint(constant.Bounds.Center);
                async Task Type(string typed, Keys key)
                {
                    foreach (var handler in new[] { "OnMouseDown", "OnMouseUp" })
                        Invoke(view, handler, new MouseEventArgs(MouseButtons.Left, 2, (int)device.X, (int)device.Y, 0));
                    var editor = view.Controls.OfType<TextBox>().Single();
                    editor.Text = typed;
                    Invoke(editor, "OnKeyDown", new KeyEventArgs(key));
                    Assert.True(await MainWindow.Until(() => !view.Controls.Contains(editor)));
                }
                // As a save leaves it.
                document.IsModified = false;
                foreach (var typed in new[] { "42", "forty" })
                {
                    await Type(typed, Keys.Enter);
                    Assert.Equal(42L, constant.Value.Value);
                    Assert.Equal("42", title.Text);
                }
                Assert.Single(MainWindow.Messages);
                Assert.True(document.IsModified);
                var grid = Field<PropertyGrid>(form, "propertyGrid");
                var root = grid.SelectedGridItem;
                while (root.Parent != null)
                    root = root.Parent;
                grid.SelectedGridItem = root.GridItems.Cast<GridItem>().SelectMany(item => item.GridItems.Cast<GridItem>()).Single(item => item.PropertyDescriptor.Name == "Value");
                var shown = MainWindow.Controls(grid).OfType<TextBox>().Single();
                Assert.Equal("42", shown.Text);
                var undo = Field<NCommandContext>(form, "menuUndo");
                Assert.True(await MainWindow.Until(undo.GetEnabled));
                undo.Execute(null);
                Assert.Equal(0L, constant.Value.Value);
                Assert.Equal("0", title.Text);
                Assert.Equal(Convert.ToString(grid.SelectedGridItem.Value), shown.Text);
                await Type("7", Keys.Escape);
                Assert.Equal(0L, constant.Value.Value);
                Assert.Equal("0", title.Text);
            });
        }

        /// <summary>
        /// A constant given 5 in the property grid shows 5, also when saved and opened again, where
        /// Escape in the box over it keeps 5, the box offers 5, and the 8 typed there is its new
        /// whole value.
        /// </summary>
        [Fact]
        public void AConstantOfAReopenedProjectKeepsItsValue()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var document = await MainWindow.NewProjectAsync(kernel, form, "pr200-24.2");
                await Press(form, "nCommand47");
                Place((DrawingView)document.GetMainView(), new NPointF(150, 50));
                ElementConstant Constant() => form.GetProjectDocument().ActiveLayer.Nodes.OfType<ElementConstant>().Single();
                async Task<string> Type(string typed, Keys key = Keys.Enter)
                {
                    var view = (DrawingView)form.GetProjectDocument().GetMainView();
                    var device = view.SceneToDevice.TransformPoint(Constant().Bounds.Center);
                    foreach (var handler in new[] { "OnMouseDown", "OnMouseUp" })
                        Invoke(view, handler, new MouseEventArgs(MouseButtons.Left, 2, (int)device.X, (int)device.Y, 0));
                    var editor = view.Controls.OfType<TextBox>().Single();
                    var shown = editor.Text;
                    editor.Text = typed;
                    Invoke(editor, "OnKeyDown", new KeyEventArgs(key));
                    Assert.True(await MainWindow.Until(() => !view.Controls.Contains(editor)));
                    return shown;
                }
                Click((DrawingView)document.GetMainView(), Constant().Bounds.Center);
                var row = Field<PropertyGrid>(form, "propertyGrid").SelectedGridItem;
                while (row.Parent != null)
                    row = row.Parent;
                row = row.GridItems.Cast<GridItem>().SelectMany(item => item.GridItems.Cast<GridItem>()).Single(item => item.PropertyDescriptor.Name == "Value");
                row.GetType().GetMethod("SetValue").Invoke(row, new object[] { "5", null });
                await form.SerializationPresenter.SaveProject(document, true);
                await form.OpenProjectFileAsync(file);
                Assert.NotSame(document, form.GetProjectDocument());
                Assert.Equal("5", ((NTextPrimitive)Constant().Primitives.GetChildByName("textTitle")).Text);
                await Type("7", Keys.Escape);
                Assert.Equal(5L, Constant().Value.Value);
                Assert.Equal("5", await Type("8"));
                Assert.Equal(8L, Constant().Value.Value);
            });
        }

        /// <summary>
        /// A right click on a variable of the variables table shows its menu, whose delete item,
        /// clicked, deletes the variable; the clicks come through the X server as the mouse's do.
        /// </summary>
        [Fact]
        public void TheDeleteItemOfAVariablesMenuClickedDeletesTheVariable()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var project = await MainWindow.NewProjectAsync(kernel, form);
                var pump = new VariableInfo(VariableType.Boolean) { NameVariable = "Pump", OwnerUniqueId = project.UniqueId };
                project.ManagerInfoVariables.Add(pump);
                var shown = new TaskCompletionSource<bool>();
                form.BeginInvoke(new Action(() =>
                {
                    form.Presenter.ShowVariablesTable(project, null);
                    shown.SetResult(true);
                }));
                VariablesManagerForm dialog = null;
                Assert.True(await MainWindow.Until(() =>
                {
                    dialog = Application.OpenForms.OfType<VariablesManagerForm>().FirstOrDefault(item => item.Visible);
                    return dialog?.SelectedPage != null;
                }));
                try
                {
                    var grid = ((VariablesPage)dialog.SelectedPage).GetDataGrid();
                    var row = grid.Rows.Cast<DataGridViewRow>().Single(item => (string)item.Cells["NameVariable"].Value == "Pump");
                    XClick(grid, grid.GetCellDisplayRectangle(row.Cells["NameVariable"].ColumnIndex, row.Index, false), 3);
                    ContextMenuStrip menu = null;
                    Assert.True(await MainWindow.Until(() => (menu = (ContextMenuStrip)ToolStripManager.FindToolStrip("NContextMenu")) != null));
                    XClick(menu, menu.Items.Cast<ToolStripItem>().Single(item => item.Text == Properties.Resources.String637).Bounds, 1);
                    Assert.True(await MainWindow.Until(() => ToolStripManager.FindToolStrip("NContextMenu") == null));
                    Assert.DoesNotContain(pump, project.ManagerInfoVariables.GetVariables());
                }
                finally
                {
                    // The job goes on once the table's loop has ended: under Mono a main window closed
                    // inside it never ends its own.
                    dialog.Close();
                    await shown.Task;
                }
            });
        }

        /// <summary>
        /// A block's menu on the scheme takes the keys, which come queued for the scheme behind it:
        /// Down moves to Remove and Enter runs it.
        /// </summary>
        [Fact]
        public void DownAndEnterRunTheItemOfABlocksMenu()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var timer = PlaceFromPalette(form, view, "TON", 300, 100);
                var post = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                    .Single(method => method.Name == "PostMessage" && method.GetParameters().Length == 4);
                using var keys = new System.Windows.Forms.Timer { Interval = 50 };
                keys.Tick += (_, _) =>
                {
                    if (!(ToolStripManager.FindToolStrip("NContextMenu") is ContextMenuStrip menu))
                        return;
                    keys.Stop();
                    var downs = menu.Items.OfType<ToolStripMenuItem>().Where(item => item.Enabled).ToList().FindIndex(item => item.Text == Properties.Resources.Remove) + 1;
                    // Escape closes a menu that the other keys leave open.
                    foreach (var key in Enumerable.Repeat(Keys.Down, downs).Concat(new[] { Keys.Enter, Keys.Escape }))
                        post.Invoke(null, new[] { view.Handle, Enum.ToObject(post.GetParameters()[1].ParameterType, 0x100), (IntPtr)(int)key, IntPtr.Zero });
                };
                keys.Start();
                Click(view, timer.Bounds.Center, MouseButtons.Right);
                Assert.DoesNotContain(timer, view.Document.ActiveLayer.Nodes.OfType<Element>());
            });
        }

        /// <summary>
        /// A right click on a second block while a block's menu is open closes that menu and selects
        /// the second block, whose menu's Remove removes it; the clicks come through the X server.
        /// </summary>
        [Fact]
        public void ARightClickOnAnotherBlockWhileABlocksMenuIsOpenOpensTheMenuOfThatBlock()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var first = PlaceFromPalette(form, view, "TON", 300, 100);
                var second = PlaceFromPalette(form, view, "TON", 300, 300);
                Rectangle On(Element element) => Rectangle.Round(new RectangleF(view.SceneToDevice.TransformPoint(element.Bounds.Center), SizeF.Empty));
                XClick(view, On(first), 3);
                ContextMenuStrip menu = null;
                Assert.True(await MainWindow.Until(() => (menu = (ContextMenuStrip)ToolStripManager.FindToolStrip("NContextMenu")) != null));
                // The first menu goes by another name, so that the next one is found.
                menu.Name = "first";
                XClick(view, On(second), 3);
                Assert.True(await MainWindow.Until(() => (menu = (ContextMenuStrip)ToolStripManager.FindToolStrip("NContextMenu")) != null));
                XClick(menu, menu.Items.Cast<ToolStripItem>().Single(item => item.Text == Properties.Resources.Remove).Bounds, 1);
                Assert.True(await MainWindow.Until(() => ToolStripManager.FindToolStrip("NContextMenu") == null));
                Assert.Contains(first, view.Document.ActiveLayer.Nodes.OfType<Element>());
                Assert.DoesNotContain(second, view.Document.ActiveLayer.Nodes.OfType<Element>());
            });
        }

        /// <summary>
        /// The variables table item of the Device menu opens the variables table.
        /// </summary>
        [Fact]
        public void TheVariablesTableItemOfTheDeviceMenuOpensTheTable()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                await MainWindow.NewProjectAsync(kernel, form);
                Assert.True(await MainWindow.Until(() => Field<NCommand>(form, "nCommand129").Enabled));
                var chosen = false;
                form.BeginInvoke(new Action(() =>
                {
                    ChooseFromMainMenu(form, "nCommand21", Field<NCommand>(form, "nCommand129").Properties.Text);
                    chosen = true;
                }));
                VariablesManagerForm dialog = null;
                Assert.True(await MainWindow.Until(() => (dialog = Application.OpenForms.OfType<VariablesManagerForm>().FirstOrDefault(item => item.Visible)) != null));
                dialog.Close();
                // The main window closes once the table's loop, inside the menu's click, has ended.
                Assert.True(await MainWindow.Until(() => chosen));
            });
        }

        /// <summary>
        /// The variables panel, shown from the View menu, floats in a window of its own; the window's
        /// close button closes the panel, the program goes on, and the View menu shows it again; the
        /// window goes with the main window.
        /// </summary>
        [Fact]
        public void TheVariablesPanelClosedByItsWindowIsShownAgainFromTheViewMenu()
        {
            // An error that ends the window's loop ends the job where it stands.
            var shownAgain = false;
            Form window = null;
            MainWindow.Run(job: async (kernel, form) =>
            {
                await MainWindow.NewProjectAsync(kernel, form);
                var panel = Field<Control>(form, "_variablesPanel");
                ChooseFromMainMenu(form, "viewCommand", Properties.Resources.Variables);
                window = (Form)panel.TopLevelControl;
                Assert.NotSame(form, window);
                // The close button at the right end of the window's caption, pressed and let go.
                var post = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                    .Single(method => method.Name == "PostMessage" && method.GetParameters().Length == 4);
                var point = (IntPtr)((window.Top + 9) << 16 | (window.Right - 11));
                foreach (var message in new[] { 0xA1, 0xA2 })
                    post.Invoke(null, new[] { window.Handle, Enum.ToObject(post.GetParameters()[1].ParameterType, message), IntPtr.Zero, point });
                Assert.True(await MainWindow.Until(() => window.IsDisposed));
                Assert.False(panel.Visible);
                ChooseFromMainMenu(form, "viewCommand", Properties.Resources.Variables);
                shownAgain = panel.Visible;
                window = (Form)panel.TopLevelControl;
            });
            Assert.True(shownAgain);
            Assert.True(window.IsDisposed);
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, long[] xevent);

        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// Moves the pointer to the middle of the bounds in the control and presses and lets go the
        /// button there (1 left, 3 right), sent through the X server to the control's window.
        /// </summary>
        internal static void XClick(Control control, Rectangle bounds, int button)
        {
            var point = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            var screen = control.PointToScreen(point);
            Cursor.Position = screen;
            var display = XOpenDisplay(IntPtr.Zero);
            foreach (var type in new[] { 6, 4, 5 })
            {
                // An XMotionEvent, then XButtonEvents of type ButtonPress and ButtonRelease: its window, x and y, root x and y,
                // button, same screen. A menu presses the item that the last motion was on, and the motion of the moved
                // pointer may come after the press.
                var xevent = new long[24];
                xevent[0] = type;
                xevent[4] = (long)control.Handle;
                xevent[8] = point.X | (long)point.Y << 32;
                xevent[9] = screen.X | (long)screen.Y << 32;
                xevent[10] = type == 6 ? 0 : (long)button << 32;
                xevent[11] = 1;
                XSendEvent(display, control.Handle, false, IntPtr.Zero, xevent);
            }
            XCloseDisplay(display);
        }

        /// <summary>
        /// Opens the menu of the main menu bar that shows the command and clicks its item of that text.
        /// </summary>
        private static void ChooseFromMainMenu(PresentationLayer.Form1 form, string menu, string item)
        {
            var dropDown = Field<NMenuBar>(form, "nMenuBar1").Items.OfType<ToolStripDropDownItem>().Single(entry => entry.Text == Field<NCommand>(form, menu).Properties.Text);
            dropDown.ShowDropDown();
            dropDown.DropDownItems.OfType<ToolStripMenuItem>().Single(entry => entry.Text == item).PerformClick();
            dropDown.HideDropDown();
        }

        /// <summary>
        /// Clicks the tool bar button once the window has enabled it.
        /// </summary>
        internal static async Task Press(PresentationLayer.Form1 form, string name)
        {
            var button = Field<NCommand>(form, name);
            Assert.True(await MainWindow.Until(() => button.Enabled), name + " stays disabled");
            button.PerformClick();
        }

        /// <summary>
        /// Moves the mouse to the point of the scheme and clicks there.
        /// </summary>
        internal static void Place(DrawingView view, NPointF point)
        {
            var device = view.SceneToDevice.TransformPoint(point);
            Invoke(view, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, (int)device.X, (int)device.Y, 0));
            Click(view, point);
            Invoke(view, "OnClick", EventArgs.Empty);
        }
    }
}
