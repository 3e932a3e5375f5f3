using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Ninject;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.PresentationLayer;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class SchemeEditorJobsTests
    {
        /// <summary>
        /// A new project with a timer connected to an input and a comment of its own is saved to a
        /// file; opened in the window and opened from the command line it holds the same scheme.
        /// </summary>
        [Fact]
        public void ANewProjectSavedAndOpenedAgainHoldsItsScheme()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            Func<DrawingDocument, string> describe = document => string.Join("; ", document.ActiveLayer.Nodes.OfType<Element>()
                    .Select(element => element.GetType().Name + " " + element.Property.Comment)
                    .Concat(document.ActiveLayer.Nodes.OfType<Connector>()
                        .Select(connector => connector.StartPlug.InwardPort.Shape.GetType().Name + ">" + connector.EndPlug.InwardPort.Shape.GetType().Name)));
            string saved = null;
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                var timer = PlaceFromPalette(form, view, "TON", 300, 100);
                Connect(view, document.ActiveLayer.Nodes.OfType<ElementInput>().First().PortConnections.Single(), timer.PortConnections.First());
                timer.Property.Comment = "pump delay";

                await form.SerializationPresenter.SaveProject(document, true);
                saved = describe(document);
                Assert.False(document.IsModified);

                await form.OpenProjectFileAsync(file);
                Assert.Empty(MainWindow.Messages);
                Assert.Equal(saved, describe(form.GetProjectDocument()));

                var recent = Field<NCommand>(form, "menuRecentFile").Commands.Cast<NCommand>().First();
                Assert.Equal(file, recent.Properties.Text);
                var opened = form.GetProjectDocument();
                recent.PerformClick();
                Assert.True(await MainWindow.Until(() => form.GetProjectDocument() is { } reopened && reopened != opened && describe(reopened) == saved));
            });
            Assert.Contains("ElementTimerTON pump delay", saved);
            Assert.Contains("ElementInput>ElementTimerTON", saved);

            MainWindow.Run(args: new[] { "-hide", file }, rebind: MainWindow.JoinStModule, job: async (kernel, form) =>
            {
                Assert.True(await MainWindow.Until(() => form.GetProjectDocument() != null || MainWindow.Messages.Any()));
                Assert.Empty(MainWindow.Messages);
                Assert.Equal(saved, describe(form.GetProjectDocument()));
            });
        }

        /// <summary>
        /// A file that is no project, given on the command line, is reported and leaves the window
        /// without a project.
        /// </summary>
        [Fact]
        public void ABrokenProjectFileIsReported()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            System.IO.File.WriteAllText(file, "no project");
            MainWindow.Run(args: new[] { "-hide", file }, job: async (kernel, form) =>
            {
                Assert.True(await MainWindow.Until(() => MainWindow.Messages.Any()));
                Assert.Contains(MainWindow.Messages, message => message.Contains(Properties.Resources.String27));
                Assert.Null(form.GetProjectDocument());
            });
        }

        /// <summary>
        /// An AND taken from the palette and connected to an input is undone connector first, then
        /// element, and redone in the same order.
        /// </summary>
        [Fact]
        public void AnElementPlacedFromThePaletteAndConnectedIsUndoneAndRedone()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                Assert.False(document.GetHistoryService().CanUndo());
                var and = PlaceFromPalette(form, view, "String10", 300, 100);
                Connect(view, document.ActiveLayer.Nodes.OfType<ElementInput>().First().PortConnections.Single(), and.PortConnections.First());
                Assert.Single(document.ActiveLayer.Nodes.OfType<Connector>());

                form.Presenter.DoUndo(document);
                Assert.Empty(document.ActiveLayer.Nodes.OfType<Connector>());
                Assert.Contains(and, document.ActiveLayer.Nodes.OfType<ElementLogic>());
                form.Presenter.DoUndo(document);
                Assert.Empty(document.ActiveLayer.Nodes.OfType<ElementLogic>());

                form.Presenter.DoRedo(document);
                form.Presenter.DoRedo(document);
                var connector = document.ActiveLayer.Nodes.OfType<Connector>().Single();
                Assert.Same(and, connector.EndPlug.InwardPort.Shape);
            });
        }

        /// <summary>
        /// A timer clicked on the scheme shows its properties in the property grid, where its
        /// comment is set; a click beside it empties the grid.
        /// </summary>
        [Fact]
        public void AnElementClickedOnTheSchemeIsEditedInThePropertyGrid()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var timer = PlaceFromPalette(form, view, "TON", 300, 100);
                var grid = Field<PropertyGrid>(form, "propertyGrid");
                Click(view, timer.Bounds.Center);
                Assert.Same(timer.Property, grid.SelectedObject);
                var comment = grid.SelectedGridItem;
                while (comment.Parent != null)
                    comment = comment.Parent;
                comment = comment.GridItems.Cast<GridItem>().SelectMany(item => item.GridItems.Cast<GridItem>()).Single(item => item.Label == "Comment");
                comment.PropertyDescriptor.SetValue(grid.SelectedObject, "pump delay");
                Assert.Equal("pump delay", timer.Property.Comment);

                Click(view, new NPointF(600, 400));
                Assert.Null(grid.SelectedObject);
            });
        }

        /// <summary>
        /// A right click on a timer shows its menu, whose Remove takes the timer off the scheme
        /// before the menu's Show returns.
        /// </summary>
        [Fact]
        public void ABlocksContextMenuRunsItsCommand()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var timer = PlaceFromPalette(form, view, "TON", 300, 100);
                var shown = ChooseFromContextMenu(Properties.Resources.Remove);
                Click(view, timer.Bounds.Center, MouseButtons.Right);
                Assert.True(shown.IsCompleted);
                Assert.Contains(Properties.Resources.Remove, shown.Result);
                Assert.DoesNotContain(timer, view.Document.ActiveLayer.Nodes.OfType<Element>());
            });
        }

        /// <summary>
        /// Autosave turned on in the program's settings (the settings dialog's presenter, as the
        /// dialog makes it) saves a copy of the project into the chosen folder when its timer fires,
        /// and the settings stand in the next start of the window.
        /// </summary>
        [Fact]
        public void AutosaveTurnedOnInTheSettingsSavesTheProjectAndIsKept()
        {
            var folder = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var file = System.IO.Path.Combine(folder, "pump.owle");
            var backups = System.IO.Path.Combine(folder, "backups");
            System.IO.Directory.CreateDirectory(backups);
            ApplicationLayer.Settings.ApplicationSettings before = null;
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                var document = await MainWindow.NewProjectAsync(kernel, form);
                await form.SerializationPresenter.SaveProject(document, true);
                before = kernel.Get<ApplicationLayer.Settings.IApplicationSettingsService>().Load();
                var context = (ApplicationLayer.Settings.Autosave.IProjectContext)typeof(Form1)
                    .GetMethod("CreateProjectContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
                var sections = kernel.GetAll<InfrastructureLayer.Details.IApplicationSettingsSectionFactory>().Select(factory => factory.Create(context, form)).ToList();
                var settings = new InfrastructureLayer.Adapters.Settings.Presenters.ApplicationSettingsPresenter(
                    new InfrastructureLayer.Adapters.Settings.ViewModels.ApplicationSettingsViewModel("settings", sections), sections,
                    kernel.Get<ApplicationLayer.Settings.IApplicationSettingsService>());
                settings.LoadSettings();
                var autosave = sections.Select(section => section.PageViewModel).OfType<InfrastructureLayer.Adapters.Settings.Presenters.AutosaveSettingsPresenter>().Single().ViewModel;
                autosave.IsEnabled = true;
                autosave.SaveToProjectDirectory = false;
                autosave.BackupDirectory = backups;
                settings.HandleApply();
                Assert.True(settings.CloseRequest);

                await kernel.Get<ApplicationLayer.Settings.Autosave.IAutosaveAction>().ExecuteAsync(context, form.Presenter);
                Assert.NotEmpty(System.IO.Directory.GetFiles(backups));
            });
            MainWindow.Run(job: (kernel, form) =>
            {
                var service = kernel.Get<ApplicationLayer.Settings.IApplicationSettingsService>();
                var kept = service.Load().AutosaveSettings;
                service.Save(before);
                Assert.True(kept.IsEnabled);
                Assert.Equal(backups, kept.BackupDirectory);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Help → About shows the name and the version of the program.
        /// </summary>
        [Fact]
        public void AboutShowsTheProgramAndItsVersion()
        {
            string shown = null;
            MainWindow.Run(onDialog: dialog =>
            {
                shown = string.Join(" ", MainWindow.Controls(dialog).Select(control => control.Text));
                dialog.Close();
                return true;
            }, job: (kernel, form) =>
            {
                Field<NCommandContext>(form, "menuAbout").Execute(null);
                return Task.CompletedTask;
            });
            Assert.Contains("\"ProgramRelayFBD\"", shown);
            Assert.Contains("Версия", shown);
        }

        internal static T Field<T>(Form1 form, string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private sealed class SaveFileDialogAnswer : ApplicationLayer.IShowSaveFileDialog
        {
            private readonly string _fileName;

            public SaveFileDialogAnswer(string fileName)
            {
                _fileName = fileName;
            }

            public string Show(string title, string filter, int filterIndex, IWin32Window owner) => _fileName;
        }

        internal static async Task<DrawingView> NewProjectAsync(IKernel kernel, Form1 form)
        {
            var device = kernel.Get<IDeviceTargetRepository>().GetByDevValue("pr200.24.5").GetDeviceDescription();
            Assert.True(await form.CreateNewProjectAsync(device));
            return (DrawingView)form.GetActiveView();
        }

        /// <summary>
        /// Drags the master of the palette onto the view at the given point of the view, as the
        /// mouse does; the element that it leaves on the scheme.
        /// </summary>
        internal static Element PlaceFromPalette(Form1 form, DrawingView view, string masterName, int x, int y)
        {
            var master = form.libraryBrowser.Bands.OfType<NLibraryGroup>()
                .SelectMany(band => band.Document.ChildNodes.OfType<NMaster>())
                .First(item => item.Name == masterName);
            var before = view.Document.ActiveLayer.Nodes.OfType<Element>().ToList();
            var screen = view.PointToScreen(new System.Drawing.Point(x, y));
            // The drop is checked and placed where the mouse pointer is.
            Cursor.Position = screen;
            var drag = new DragEventArgs(new DataObject("Library Data Object", master), 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.Copy);
            Invoke(view, "OnDragEnter", drag);
            Invoke(view, "OnDragOver", drag);
            Invoke(view, "OnDragDrop", drag);
            return view.Document.ActiveLayer.Nodes.OfType<Element>().Except(before).Single();
        }

        /// <summary>
        /// Draws a connector from port to port with the mouse.
        /// </summary>
        private static void Connect(DrawingView view, NPort from, NPort to)
        {
            var start = view.SceneToDevice.TransformPoint(from.Location);
            var end = view.SceneToDevice.TransformPoint(to.Location);
            Invoke(view, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, (int)start.X, (int)start.Y, 0));
            Invoke(view, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, (int)end.X, (int)end.Y, 0));
            Invoke(view, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, (int)end.X, (int)end.Y, 0));
        }

        internal static void Click(DrawingView view, NPointF point, MouseButtons button = MouseButtons.Left)
        {
            var device = view.SceneToDevice.TransformPoint(point);
            Cursor.Position = view.PointToScreen(new System.Drawing.Point((int)device.X, (int)device.Y));
            Invoke(view, "OnMouseDown", new MouseEventArgs(button, 1, (int)device.X, (int)device.Y, 0));
            Invoke(view, "OnMouseUp", new MouseEventArgs(button, 1, (int)device.X, (int)device.Y, 0));
        }

        /// <summary>
        /// Clicks the item of that text on the next context menu that the window shows within ten
        /// seconds; the texts of the menu's items.
        /// </summary>
        internal static Task<string[]> ChooseFromContextMenu(string text)
        {
            var shown = new TaskCompletionSource<string[]>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            var ticks = 0;
            timer.Tick += (_, _) =>
            {
                var menu = (ContextMenuStrip)ToolStripManager.FindToolStrip("NContextMenu");
                if (menu == null && ++ticks < 200)
                    return;
                timer.Dispose();
                var items = menu?.Items.Cast<ToolStripItem>().ToArray() ?? new ToolStripItem[0];
                shown.SetResult(items.Select(item => item.Text).ToArray());
                items.FirstOrDefault(item => item.Text == text)?.PerformClick();
                menu?.Close();
            };
            timer.Start();
            return shown.Task;
        }

        internal static void Invoke(Control control, string handler, EventArgs args)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });
        }
    }
}
