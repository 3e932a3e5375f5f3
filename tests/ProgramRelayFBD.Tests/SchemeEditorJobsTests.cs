using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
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
        /// The project's tab marks it modified after an edit, and not after File → Save or an open.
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
                Func<string> tab = () => form.DockManager.DocumentManager.ActiveDocument.Text;
                Assert.Equal(document.Title, tab());
                var timer = PlaceFromPalette(form, view, "TON", 300, 100);
                Assert.Equal(document.Title + "*", tab());
                Connect(view, document.ActiveLayer.Nodes.OfType<ElementInput>().First().PortConnections.Single(), timer.PortConnections.First());
                timer.Property.Comment = "pump delay";

                await form.SerializationPresenter.SaveProject(document, true);
                saved = describe(document);
                Assert.False(document.IsModified);
                Assert.Equal(document.Title, tab());

                await form.OpenProjectFileAsync(file);
                Assert.Empty(MainWindow.Messages);
                Assert.Equal(saved, describe(form.GetProjectDocument()));
                Assert.Equal(document.Title, tab());
                var opened = form.GetProjectDocument();
                var center = opened.ActiveLayer.Nodes.OfType<ElementTimerTON>().Single().Bounds.Center;
                Drag((DrawingView)form.GetActiveView(), center, new NPointF(center.X + 50, center.Y + 50));
                Assert.Equal(document.Title + "*", tab());
                await form.SerializationPresenter.SaveProject(opened, false);
                Assert.Equal(document.Title, tab());

                var recent = Field<NCommand>(form, "menuRecentFile").Commands.Cast<NCommand>().First();
                Assert.Equal(file, recent.Properties.Text);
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
        /// A pr200-24.2 project, I1 and I2 wired into an OR and the OR into Q1, is saved and opened
        /// from the command line: every port and line stands where it stood, and online debugging
        /// against the relay stand-in shows a value on every block.
        /// </summary>
        [Fact]
        public void ASavedSchemeOpensWithItsLinesInPlaceAndShowsOnlineValues()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            Func<DrawingDocument, string> places = document => string.Join("; ", document.ActiveLayer.Nodes.OfType<Element>()
                .SelectMany(element => element.PortConnections.Select(port => port.Location))
                .Concat(document.ActiveLayer.Nodes.OfType<Connector>().SelectMany(line => line.Points)));
            string saved = null;
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                var document = await MainWindow.NewProjectAsync(kernel, form, "pr200-24.2");
                var view = (DrawingView)document.GetMainView();
                var or = PlaceFromPalette(form, view, Properties.Resources.String11, 300, 100);
                var inputs = document.ActiveLayer.Nodes.OfType<ElementInput>().Take(2).ToArray();
                for (var i = 0; i < inputs.Length; i++)
                    Connect(view, inputs[i].PortConnections.Single(), or.PortConnections.ElementAt(i));
                var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                output.Translate(or.Bounds.Right + 100 - output.Bounds.Left, or.Bounds.Top - output.Bounds.Top);
                Connect(view, or.PortConnections.Last(), output.PortConnections.Single());
                Assert.Equal(3, document.ActiveLayer.Nodes.OfType<Connector>().Count());
                await form.SerializationPresenter.SaveProject(document, true);
                saved = places(document);
            });

            using var relay = new RelayStandIn.ModbusTcpRelay(0, "PR200-24.2", "2.1.7", "42");
            relay.Start();
            MainWindow.Run(args: new[] { "-hide", file }, rebind: MainWindow.JoinStModule, job: async (kernel, form) =>
            {
                Assert.True(await MainWindow.Until(() => form.GetProjectDocument() != null || MainWindow.Messages.Any()));
                var document = form.GetProjectDocument();
                Assert.Equal(saved, places(document));

                form.Device.IpAddress = "127.0.0.1";
                form.Device.TcpPort = (ushort)relay.Port;
                form.Device.ConnectionType = ConnectionType.Ethernet;
                Assert.True(await MainWindow.Until(() => form.ConnectedDescription != null), "the relay was not found");
                var view = (DrawingView)document.GetMainView();
                var program = await view.CreateUserPrograms(CancellationToken.None);
                relay.OnlineDebug.Program = program.Program.Generator.GetPrograms().SelectMany(item => item.GetCode()).Select(item => (byte)item).ToArray();
                var debugging = form.Presenter.EnableOnlineDebugMode(view, form.Device);
                var blocks = document.ActiveLayer.Nodes.OfType<Element>().Where(element => element.PortConnections.Any(port => port.Plugs.Count > 0)).ToList();
                Assert.Equal(4, blocks.Count);
                Assert.True(await MainWindow.Until(() => blocks.All(block => block.InputsValueShapes.Concat(block.OutputValueShapes)
                    .Any(value => value.Visible && !string.IsNullOrEmpty(value.Text)))), "a block shows no value");
                form.Presenter.DisableOnlineDebugMode(view);
                await Task.WhenAny(debugging, Task.Delay(10000));
            });
        }

        /// <summary>
        /// The property grid, which shows the block clicked on the scheme, shows nothing of the
        /// project once another project has taken its place (its changes left).
        /// </summary>
        [Fact]
        public void ThePropertiesOfABlockGoWithItsProject()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var timer = PlaceFromPalette(form, view, "TON", 300, 100);
                Assert.Same(timer.Property, form.propertyGrid.SelectedObject);

                await NewProjectAsync(kernel, form);
                Assert.Null(form.propertyGrid.SelectedObject);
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
        /// A project that a newer version of the program saved, given on the command line, is
        /// reported and leaves the window without a project.
        /// </summary>
        [Fact]
        public void AProjectOfANewerVersionIsReported()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                await form.SerializationPresenter.SaveProject((DrawingDocument)view.Document, true);
            });
            using (var zip = Ionic.Zip.ZipFile.Read(file))
            {
                string project;
                using (var text = new System.IO.StreamReader(zip["Project"].OpenReader()))
                    project = System.Text.RegularExpressions.Regex.Replace(text.ReadToEnd(), "(\"ApplicationVersionCreated\":\\s*\")[^\"]*", "${1}99.0.0.0");
                Assert.Contains("99.0.0.0", project);
                zip.UpdateEntry("Project", project, new System.Text.UTF8Encoding(false));
                zip.Save();
            }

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
        /// An AND and an OR dropped from the palette, the AND then dragged by the mouse to another
        /// place: Edit → Undo puts the AND back where it was dropped, a second Undo takes the OR away,
        /// and Redo does both again.
        /// </summary>
        [Fact]
        public void ABlockDraggedByTheMouseIsUndoneAndRedone()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var layer = view.Document.ActiveLayer;
                var and = PlaceFromPalette(form, view, "String10", 300, 100);
                var or = PlaceFromPalette(form, view, Properties.Resources.String11, 300, 300);
                var dropped = and.Bounds;
                Drag(view, dropped.Center, new NPointF(dropped.Center.X + 150, dropped.Center.Y + 50));
                var moved = and.Bounds;
                Assert.NotEqual(dropped, moved);

                await Execute(form, "menuUndo");
                Assert.True(dropped.EqualsWithTolerance(and.Bounds, 0.001f));
                Assert.Contains(or, layer.Nodes.OfType<Element>());
                await Execute(form, "menuUndo");
                Assert.Equal(new[] { and }, layer.Nodes.OfType<ElementLogic>());

                await Execute(form, "menuRedo");
                Assert.Contains(or, layer.Nodes.OfType<Element>());
                await Execute(form, "menuRedo");
                Assert.True(moved.EqualsWithTolerance(and.Bounds, 0.001f));
            });
        }

        /// <summary>
        /// An AND clicked without moving and deleted with Edit → Delete, then an OR selected by a
        /// region dragged around it and deleted: Edit → Undo brings back the OR alone.
        /// </summary>
        [Fact]
        public void EachDeleteAfterAClickIsItsOwnUndoStep()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var layer = view.Document.ActiveLayer;
                var and = PlaceFromPalette(form, view, "String10", 300, 100);
                var or = PlaceFromPalette(form, view, Properties.Resources.String11, 300, 300);
                Click(view, and.Bounds.Center);
                await Execute(form, "menuDeleteElement");
                Drag(view, new NPointF(or.Bounds.Right + 10, or.Bounds.Bottom + 10), new NPointF(or.Bounds.Left - 10, or.Bounds.Top - 10));
                await Execute(form, "menuDeleteElement");
                Assert.Empty(layer.Nodes.OfType<ElementLogic>());

                await Execute(form, "menuUndo");
                Assert.Equal(new[] { or }, layer.Nodes.OfType<ElementLogic>());
            });
        }

        /// <summary>
        /// A new project's scheme with an AND whose output is joined to a timer's input by a line.
        /// </summary>
        private static async Task<(DrawingView, Element, Element, Connector)> AndJoinedToATimerAsync(IKernel kernel, Form1 form)
        {
            var view = await NewProjectAsync(kernel, form);
            var and = PlaceFromPalette(form, view, "String10", 300, 100);
            var timer = PlaceFromPalette(form, view, "TON", 400, 100);
            Connect(view, and.PortConnections.Last(), timer.PortConnections.First());
            return (view, and, timer, view.Document.ActiveLayer.Nodes.OfType<Connector>().Single());
        }

        /// <summary>
        /// An AND joined to a timer by a line, clicked and deleted with Edit → Delete, goes with its
        /// line: one Edit → Undo brings back both, and Redo takes both away again.
        /// </summary>
        [Fact]
        public void ABlockDeletedWithItsLineIsOneUndoStep()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var (view, and, timer, line) = await AndJoinedToATimerAsync(kernel, form);
                var layer = view.Document.ActiveLayer;
                Click(view, and.Bounds.Center);
                await Execute(form, "menuDeleteElement");
                Assert.Empty(layer.Nodes.OfType<Connector>());

                await Execute(form, "menuUndo");
                Assert.Equal(new INNode[] { and, line }, layer.Nodes.Cast<INNode>().Where(node => node == and || node == line));
                await Execute(form, "menuRedo");
                Assert.DoesNotContain(layer.Nodes.Cast<INNode>(), node => node == and || node == line);
            });
        }

        /// <summary>
        /// An AND joined to a timer, both selected with their line by a region dragged around them,
        /// are dragged by the AND: both move by the same offset, and one Edit → Undo puts both back.
        /// </summary>
        [Fact]
        public void TwoSelectedBlocksAreDraggedTogether()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var (view, and, timer, line) = await AndJoinedToATimerAsync(kernel, form);
                Drag(view, new NPointF(timer.Bounds.Right + 10, timer.Bounds.Bottom + 10), new NPointF(and.Bounds.Left - 10, and.Bounds.Top - 10));
                var before = new[] { and.Bounds, timer.Bounds };
                Drag(view, and.Bounds.Center, new NPointF(and.Bounds.Center.X + 20, and.Bounds.Center.Y + 40));
                Assert.NotEqual(before[0], and.Bounds);
                Assert.Equal(and.Bounds.X - before[0].X, timer.Bounds.X - before[1].X, 3);
                Assert.Equal(and.Bounds.Y - before[0].Y, timer.Bounds.Y - before[1].Y, 3);

                await Execute(form, "menuUndo");
                Assert.Equal(before, new[] { and.Bounds, timer.Bounds });
            });
        }

        /// <summary>
        /// A timer and a counter, both selected by a region dragged around them, are moved with the
        /// Down arrow key: one Edit → Undo puts both back.
        /// </summary>
        [Fact]
        public void TwoSelectedBlocksMovedWithAnArrowKeyAreOneUndoStep()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var timer = PlaceFromPalette(form, view, "TON", 300, 100);
                var counter = PlaceFromPalette(form, view, "CTU", 400, 100);
                Drag(view, new NPointF(counter.Bounds.Right + 10, counter.Bounds.Bottom + 10), new NPointF(timer.Bounds.Left - 10, timer.Bounds.Top - 10));
                var before = new[] { timer.Bounds, counter.Bounds };
                Invoke(view, "OnKeyDown", new KeyEventArgs(Keys.Down));
                Assert.NotEqual(before, new[] { timer.Bounds, counter.Bounds });

                await Execute(form, "menuUndo");
                Assert.Equal(before, new[] { timer.Bounds, counter.Bounds });
            });
        }

        /// <summary>
        /// An AND clicked in a saved project and moved with the Right arrow key marks the project
        /// modified, its tab with "*", and Edit → Undo puts it back.
        /// </summary>
        [Fact]
        public void ABlockMovedWithAnArrowKeyIsModifiedAndUndone()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var and = PlaceFromPalette(form, view, "String10", 300, 100);
                Click(view, and.Bounds.Center);
                var before = and.Bounds;
                // As a save leaves it.
                view.Document.IsModified = false;
                Invoke(view, "OnKeyDown", new KeyEventArgs(Keys.Right));
                Assert.True(and.Bounds.X > before.X);
                Assert.EndsWith("*", form.DockManager.DocumentManager.ActiveDocument.Text);

                await Execute(form, "menuUndo");
                Assert.Equal(before, and.Bounds);
                Assert.Contains(and, view.Document.ActiveLayer.Nodes.OfType<Element>());
            });
        }

        /// <summary>
        /// A timer clicked on the scheme shows its properties in the property grid, where its
        /// comment and its time are typed and each marks the project modified; a click beside it
        /// empties the grid.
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
                void Type(string label, string text)
                {
                    var row = grid.SelectedGridItem;
                    while (row.Parent != null)
                        row = row.Parent;
                    row = row.GridItems.Cast<GridItem>().SelectMany(item => item.GridItems.Cast<GridItem>()).Single(item => item.Label == label);
                    // As a save leaves it.
                    view.Document.IsModified = false;
                    row.GetType().GetMethod("SetValue", BindingFlags.Instance | BindingFlags.Public).Invoke(row, new object[] { text, null });
                }
                Type("Comment", "pump delay");
                Assert.Equal("pump delay", timer.Property.Comment);
                Assert.True(view.Document.IsModified);
                Type(Properties.Resources.String126, "5");
                Assert.Equal(5f, Convert.ToSingle(((ElementTimer.PropertyTimer)timer.Property).Time.Value));
                Assert.True(view.Document.IsModified);

                Click(view, new NPointF(600, 400));
                Assert.Null(grid.SelectedObject);
            });
        }

        /// <summary>
        /// The function library, higher than its panel, shows its scroll bar and scrolls with the
        /// mouse wheel down to its last row, which a press of the mouse takes to be dragged.
        /// </summary>
        [Fact]
        public void TheLibraryScrollsToItsLastRow()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                await NewProjectAsync(kernel, form);
                var band = form.libraryBrowser.Bands.OfType<NLibraryGroup>().Single(group => group.Name == "Function");
                form.libraryBrowser.ActiveBand = band;
                var library = band.View;
                var bottom = new System.Drawing.Point(10, library.ClientSize.Height - 5);
                for (var i = 0; i < 10; i++)
                    Invoke(library, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, bottom.X, bottom.Y, -120));
                Assert.True(library.Controls.OfType<VScrollBar>().Single().Visible);
                Invoke(library, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, bottom.X, bottom.Y, 0));
                Invoke(library, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, bottom.X, bottom.Y, 0));
                Assert.Same(library.Document.ChildNodes.OfType<NMaster>().Last(), library.Selection.Nodes.Single());
            });
        }

        /// <summary>
        /// A week clock block dropped from the library, clicked, is edited in the property grid:
        /// the on time chosen in the editor under it, with the day and the month left out of the
        /// compare by ticking their boxes, and the days chosen in theirs are its new values, which
        /// the grid shows at once, mark the project modified and are kept when File → Save saves it
        /// and it is opened again.
        /// </summary>
        [Fact]
        public void AWeekClocksTimeAndDaysAreChosenInTheEditorsUnderTheirProperties()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var view = await NewProjectAsync(kernel, form);
                Click(view, Assert.IsType<ElementClockWeek>(PlaceFromPalette(form, view, "CLOCKWEEK", 300, 100)).Bounds.Center);
                var grid = Field<PropertyGrid>(form, "propertyGrid");
                EditUnder(grid, "String107", editor =>
                {
                    ((DateTimePicker)DeviceSettingsJobsTests.Find(editor, "timePicker")).Value = new DateTime(2001, 1, 1, 6, 30, 15);
                    // As a click does: a greyed box stays clear.
                    foreach (var box in new[] { "checkUseDay", "checkUseMon" }.Select(name => (CheckBox)DeviceSettingsJobsTests.Find(editor, name)))
                        box.Checked = box.Enabled;
                });
                Assert.Equal(grid.SelectedGridItem.Value?.ToString() ?? string.Empty, MainWindow.Controls(grid).OfType<TextBox>().Single().Text);
                EditUnder(grid, "String110", editor =>
                {
                    ((CheckBox)DeviceSettingsJobsTests.Find(editor, "checkWeek1")).Checked = false;
                    ((CheckBox)DeviceSettingsJobsTests.Find(editor, "checkWeek6")).Checked = true;
                });

                Assert.True(form.GetProjectDocument().IsModified);
                await form.SerializationPresenter.SaveProject(form.GetProjectDocument(), true);
                await form.OpenProjectFileAsync(file);
                var saved = form.GetProjectDocument().ActiveLayer.Nodes.OfType<ElementClockWeek>().Single().CreateSnapshot();
                Assert.Equal(new TimeSpan(6, 30, 15), saved.ElementClockSnapshot.TimeOn.TimeOfDay);
                Assert.Equal(ValuePropertyClock.UseMask.hour | ValuePropertyClock.UseMask.minute | ValuePropertyClock.UseMask.second, saved.ElementClockSnapshot.TimeOnMask);
                Assert.Equal(ElementClockWeek.Week.Tuesday | ElementClockWeek.Week.Wednesday | ElementClockWeek.Week.Thursday
                    | ElementClockWeek.Week.Friday | ElementClockWeek.Week.Saturday, saved.Week);
                Assert.Empty(MainWindow.Messages);
            });
        }

        /// <summary>
        /// Opens the editor of the selected object's property of that display name under it, as
        /// its drop-down button does, edits there and closes it, as a click beside it does.
        /// </summary>
        private static void EditUnder(PropertyGrid grid, string name, Action<Control> edit)
        {
            var root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            grid.SelectedGridItem = root.GridItems.Cast<GridItem>().SelectMany(item => item.GridItems.Cast<GridItem>())
                .Single(item => item.Label == Properties.Resources.ResourceManager.GetString(name));
            var gridView = MainWindow.Controls(grid).Single(item => item.GetType().Name == "PropertyGridView");
            var dropDown = (Form)gridView.GetType().GetField("dropdown_form", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gridView);
            // The edit is made once the editor shows its value: under Mono the drop-down also
            // closes when the window is activated meanwhile.
            EventHandler shown = (_, _) =>
            {
                if (dropDown.Visible && dropDown.Controls.Count > 0)
                    edit(dropDown.Controls[0]);
            };
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (_, _) =>
            {
                if (dropDown.Visible && dropDown.Controls.Count > 0)
                    ((System.Windows.Forms.Design.IWindowsFormsEditorService)dropDown.Controls[0].Tag).CloseDropDown();
            };
            dropDown.VisibleChanged += shown;
            timer.Start();
            try
            {
                gridView.GetType().GetMethod("DropDownButtonClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gridView, new object[] { null, EventArgs.Empty });
            }
            finally
            {
                timer.Dispose();
                dropDown.VisibleChanged -= shown;
            }
        }

        /// <summary>
        /// A right click on a timer shows its menu, whose Remove takes the timer off the scheme
        /// before the menu's Show returns; it offers no Properties, which nothing handles.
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
                Assert.DoesNotContain(Properties.Resources.PropertiesString, shown.Result);
                Assert.DoesNotContain(timer, view.Document.ActiveLayer.Nodes.OfType<Element>());
            });
        }

        /// <summary>
        /// An OR that stands beside the slanting line from an AND to a timer, within the rectangle
        /// that the line spans, is right clicked: Remove in its menu takes the OR away and leaves the line.
        /// </summary>
        [Fact]
        public void ABlockBesideASlantingLineIsRemovedFromItsMenu()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var and = PlaceFromPalette(form, view, "String10", 300, 100);
                var timer = PlaceFromPalette(form, view, "TON", 600, 400);
                var or = PlaceFromPalette(form, view, Properties.Resources.String11, 550, 150);
                Connect(view, and.PortConnections.Last(), timer.PortConnections.First());
                Assert.True(view.Document.ActiveLayer.Nodes.OfType<Connector>().Single().Bounds.Contains(or.Bounds.Center));
                var shown = ChooseFromContextMenu(Properties.Resources.Remove);
                Click(view, or.Bounds.Center, MouseButtons.Right);
                Assert.Contains(Properties.Resources.Remove, await shown);
                Assert.DoesNotContain(or, view.Document.ActiveLayer.Nodes.OfType<Element>());
                Assert.Single(view.Document.ActiveLayer.Nodes.OfType<Connector>());
            });
        }

        /// <summary>
        /// A line between an AND and a timer, clicked, is taken away by Remove in its menu; Edit →
        /// Undo brings it back, and the Delete key takes it away again.
        /// </summary>
        [Fact]
        public void ASelectedLineIsRemovedFromItsMenuAndUndoBringsItBack()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var (view, and, timer, line) = await AndJoinedToATimerAsync(kernel, form);
                var layer = view.Document.ActiveLayer;
                var middle = new NPointF((line.Points[0].X + line.Points[1].X) / 2, (line.Points[0].Y + line.Points[1].Y) / 2);
                Click(view, middle);
                Assert.Equal(new INNode[] { line }, view.Selection.Nodes.Cast<INNode>());
                var shown = ChooseFromContextMenu(Properties.Resources.Remove);
                Click(view, middle, MouseButtons.Right);
                Assert.True(shown.IsCompleted);
                Assert.Contains(Properties.Resources.Remove, shown.Result);
                Assert.Empty(layer.Nodes.OfType<Connector>());

                await Execute(form, "menuUndo");
                Assert.Same(line, layer.Nodes.OfType<Connector>().Single());
                Click(view, middle);
                Invoke(form, "OnKeyDown", new KeyEventArgs(Keys.Delete));
                Assert.Empty(layer.Nodes.OfType<Connector>());
            });
        }

        /// <summary>
        /// A line between an AND and a timer deleted, then the simulation entered and left: Edit →
        /// Undo brings the line back, and Redo takes it away again.
        /// </summary>
        [Fact]
        public void UndoAfterTheSimulationUndoesTheLastEdit()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var (view, and, timer, line) = await AndJoinedToATimerAsync(kernel, form);
                var layer = view.Document.ActiveLayer;
                Click(view, new NPointF((line.Points[0].X + line.Points[1].X) / 2, (line.Points[0].Y + line.Points[1].Y) / 2));
                await Execute(form, "menuDeleteElement");
                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator);
                await form.Presenter.SwitchSimulationMode(form);

                await Execute(form, "menuUndo");
                Assert.Same(line, layer.Nodes.OfType<Connector>().Single());
                await Execute(form, "menuRedo");
                Assert.Empty(layer.Nodes.OfType<Connector>());
            });
        }

        /// <summary>
        /// An AND placed, dragged to another place and saved: Edit → Undo puts it back and marks
        /// the project modified, its tab with "*", and so does Redo after the next save.
        /// </summary>
        [Fact]
        public void UndoAndRedoAfterASaveMarkTheProjectModified()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                Func<string> tab = () => form.DockManager.DocumentManager.ActiveDocument.Text;
                var and = PlaceFromPalette(form, view, "String10", 300, 100);
                Drag(view, and.Bounds.Center, new NPointF(and.Bounds.Center.X + 50, and.Bounds.Center.Y + 50));
                await form.SerializationPresenter.SaveProject(document, true);
                Assert.Equal(document.Title, tab());

                await Execute(form, "menuUndo");
                Assert.Equal(document.Title + "*", tab());
                await form.SerializationPresenter.SaveProject(document, false);
                Assert.Equal(document.Title, tab());
                await Execute(form, "menuRedo");
                Assert.Equal(document.Title + "*", tab());
            });
        }

        /// <summary>
        /// A line clicked, then the simulation entered: the Delete key leaves the line on the scheme.
        /// </summary>
        [Fact]
        public void TheDeleteKeyDeletesNothingInTheSimulation()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var (view, and, timer, line) = await AndJoinedToATimerAsync(kernel, form);
                Click(view, new NPointF((line.Points[0].X + line.Points[1].X) / 2, (line.Points[0].Y + line.Points[1].Y) / 2));
                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator);
                Invoke(form, "OnKeyDown", new KeyEventArgs(Keys.Delete));
                Assert.Same(line, view.Document.ActiveLayer.Nodes.OfType<Connector>().Single());
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// Output Q1, at its default place at the top of the scheme, is scrolled into the view and
        /// wired by mouse from an AND placed beside it.
        /// </summary>
        [Fact]
        public void AnOutputAtItsDefaultPlaceIsWiredByMouse()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var layer = view.Document.ActiveLayer;
                var output = layer.Nodes.OfType<ElementOutput>().First();
                view.ScrollOffset = new NPointF(output.Bounds.Right - view.DeviceToScene(new NPointF(500, 0)).X, 0);
                var and = PlaceFromPalette(form, view, "String10", 300, 100);
                Connect(view, and.PortConnections.Last(), output.PortConnections.Single());
                Assert.True(view.SceneToDevice.TransformPoint(output.PortConnections.Single().Location).Y < 25);
                Assert.Same(and, layer.Nodes.OfType<Connector>().Single(line => line.EndPlug.InwardPort.Shape == output).StartPlug.InwardPort.Shape);
            });
        }

        /// <summary>
        /// A timer placed from the palette is drawn at 100 % with room for its title and the names
        /// of its pins as the screen draws the blocks' font.
        /// </summary>
        [Fact]
        public void ATimerPlacedAt100PercentHasRoomForItsTitleAndPinNames()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var timer = PlaceFromPalette(form, view, "TON", 300, 100);
                using var font = new System.Drawing.Font(ElementBlock.FontName, ElementBlock.FontSize);
                var texts = timer.Primitives.ChildNodes.OfType<NTextPrimitive>().Where(text => !string.IsNullOrEmpty(text.Text)).ToList();
                Assert.Contains(timer.Primitives.GetChildByName("textTitle"), texts);
                foreach (var text in texts)
                {
                    var drawn = view.SceneToDevice.TransformBounds(text.Bounds);
                    var needed = TextRenderer.MeasureText(text.Text, font);
                    Assert.True(drawn.Width >= needed.Width && drawn.Height >= needed.Height, $"{text.Text}: {drawn.Width}x{drawn.Height} < {needed}");
                }
            });
        }

        /// <summary>
        /// In simulation inputs I1 and I2 of an AND are clicked one after another, the mouse passing
        /// from one to the other: both come on and neither moves.
        /// </summary>
        [Fact]
        public void InputsClickedOneAfterAnotherInSimulationStayInPlace()
        {
            MainWindow.Run(rebind: MainWindow.JoinStModule, job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var and = PlaceFromPalette(form, view, "String10", 300, 100);
                var inputs = view.Document.ActiveLayer.Nodes.OfType<ElementInput>().Take(2).ToArray();
                for (var i = 0; i < inputs.Length; i++)
                    ((DrawingDocument)view.Document).Connect(inputs[i].PortConnections.Single(), and.PortConnections.ElementAt(i), Connector.Factory);
                ((DrawingDocument)view.Document).Connect(and.PortConnections.Last(), view.Document.ActiveLayer.Nodes.OfType<ElementOutput>().First().PortConnections.Single(), Connector.Factory);
                var places = inputs.Select(input => input.Bounds).ToArray();
                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator);
                foreach (var input in inputs)
                {
                    var device = view.SceneToDevice.TransformPoint(input.Bounds.Center);
                    Invoke(view, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, (int)device.X, (int)device.Y, 0));
                    Click(view, input.Bounds.Center);
                }
                Assert.Equal(places, inputs.Select(input => input.Bounds));
                await view.RunSimulateStep();
                var simulation = view.GetSimulatorService();
                Assert.All(inputs, input => Assert.Contains((byte[])((BaseVariable)simulation.GetVariable(input.GetVariableDescriptors().Single())).ValueSimulator, value => value != 0));
            });
        }

        /// <summary>
        /// In simulation a value of two entries committed on the scheme to an array of three sets
        /// the array's first two elements at the next step.
        /// </summary>
        [Fact]
        public void AnArrayValueShorterThanItsArraySetsItsFirstElementsInSimulation()
        {
            MainWindow.Run(rebind: MainWindow.JoinStModule, job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                var array = new DomainLayer.VariableDescriptors.ArrayVariableInfo(new ArrayType(VariableType.UInt, new[] { new ArrayRange(0, 2) }))
                    { NameVariable = "Table", OwnerUniqueId = document.UniqueId, IsRetain = true };
                document.ManagerInfoVariables.Add(array);
                await form.Presenter.SwitchSimulationMode(form);
                var simulation = view.GetSimulatorService();
                var input = document.ActiveLayer.Nodes.OfType<ElementInput>().First();
                simulation.AddBeforeCompileCommand(new ApplicationLayer.Commands.SchemeArrayVariableValueCommitCommand(new object[] { 5u, 6u }, array, input));
                await view.RunSimulateStep();
                var elements = ((DeviceArrayVariable)simulation.GetVariable(array)).Elements;
                Assert.Equal(new object[] { 5u, 6u }, elements.Take(2).Select(item => item.ValueSimulator));
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// A variable's reading block double clicked through the X server opens the variable chooser;
        /// the chooser closed, the block stays where it was when the mouse moves, and a click on it
        /// after opens no chooser.
        /// </summary>
        [Fact]
        public void AVariableReaderDoubleClickedStaysInPlaceAfterItsChooser()
        {
            var choosers = 0;
            MainWindow.Run(onDialog: dialog =>
            {
                if (dialog is not VariablesManagerForm || dialog.DialogResult != DialogResult.None)
                    return false;
                choosers++;
                dialog.DialogResult = DialogResult.Cancel;
                return true;
            }, job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                await CommandsJobsTests.Press(form, "nCommand46");
                CommandsJobsTests.Place(view, new NPointF(150, 50));
                var reader = view.Document.ActiveLayer.Nodes.OfType<ElementVariable>().Single();
                var place = reader.Bounds;
                var device = view.SceneToDevice.TransformPoint(place.Center);
                var at = new System.Drawing.Rectangle((int)device.X, (int)device.Y, 0, 0);
                var ups = 0;
                view.MouseUp += (_, _) => ups++;
                CommandsJobsTests.XClick(view, at, 1);
                CommandsJobsTests.XClick(view, at, 1);
                Assert.True(await MainWindow.Until(() => choosers == 1 && view.Controller.Tools.OfType<NMoveTool>().All(tool => !tool.IsActive)));
                Invoke(view, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, at.X + 80, at.Y + 40, 0));
                Assert.Equal(place, reader.Bounds);
                ups = 0;
                CommandsJobsTests.XClick(view, at, 1);
                Assert.True(await MainWindow.Until(() => ups > 0 || choosers > 1));
                Assert.Equal(1, choosers);
            });
        }

        /// <summary>
        /// I2 → OR → TON → Q1, the lines OR → TON and TON → Q1 drawn by mouse at 100 % and let go
        /// on the drawn pins of the inputs, the first near the timer's body: in the simulation Q1
        /// stays off at the first step after I2 is set and comes on once the timer's second is up.
        /// </summary>
        [Fact]
        public void LinesLetGoOnTheDrawnPinsOfTheInputsJoinThem()
        {
            MainWindow.Run(rebind: MainWindow.JoinStModule, job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                var input = document.ActiveLayer.Nodes.OfType<ElementInput>().ElementAt(1);
                var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                view.ScrollOffset = new NPointF(output.Bounds.Right - view.DeviceToScene(new NPointF(500, 0)).X, 0);
                var or = PlaceFromPalette(form, view, Properties.Resources.String11, 150, 100);
                var timer = PlaceFromPalette(form, view, "TON", 320, 100);
                document.Connect(input.PortConnections.Single(), or.PortConnections.ElementAt(1), Connector.Factory);
                Drag(view, or.PortConnections.Last().Location, OnPin(timer.PortConnections.First(), 0.8f));
                Drag(view, timer.PortConnections.Last().Location, OnPin(output.PortConnections.Single(), 0.3f));

                await form.Presenter.SwitchSimulationMode(form);
                input.OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), input));
                var simulation = view.GetSimulatorService();
                bool Q1() => ((byte[])((BaseVariable)simulation.GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator).Any(value => value != 0);
                await view.RunSimulateStep();
                Assert.False(Q1());
                while (view.CurrentTime < TimeSpan.FromMilliseconds(900))
                    await view.RunSimulateStep();
                Assert.False(Q1());
                while (view.CurrentTime <= TimeSpan.FromMilliseconds(1100))
                    await view.RunSimulateStep();
                Assert.True(Q1());
            });
        }

        /// <summary>
        /// The point of the port's pin, the line drawn from the port to its block, at that part of
        /// the way from the port.
        /// </summary>
        private static NPointF OnPin(PortConnection port, float along)
        {
            var pin = (NLinePath)port.Shape.Primitives.GetChildFromUniqueId(port.AnchorUniqueId);
            var body = pin.StartPoint == port.Location ? pin.EndPoint : pin.StartPoint;
            return new NPointF(port.Location.X + along * (body.X - port.Location.X), port.Location.Y + along * (body.Y - port.Location.Y));
        }

        /// <summary>
        /// An AND joined by a line to a timer, selected with the line by a region dragged around
        /// them, copied and pasted with Ctrl+C and Ctrl+V, comes again as a second AND joined to a second timer by a line
        /// from the AND's output to the timer's input, and no message shows.
        /// </summary>
        [Fact]
        public void TwoJoinedBlocksAreCopiedAndPasted()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var (view, and, timer, line) = await AndJoinedToATimerAsync(kernel, form);
                Drag(view, new NPointF(timer.Bounds.Right + 10, timer.Bounds.Bottom + 10), new NPointF(and.Bounds.Left - 10, and.Bounds.Top - 10));
                Assert.Equal(new INNode[] { and, timer, line }, view.Selection.Nodes.Cast<INNode>());

                var pasted = await CopyAndPasteAsync(form);
                var joined = new[] { pasted.StartPlug, pasted.EndPlug }.Select(plug => (PortConnection)plug.InwardPort).ToList();
                Assert.Equal(new[] { (and.GetType(), PortType.Output), (timer.GetType(), PortType.Input) }, joined.Select(port => (port.Shape.GetType(), port.TypePort)));
                Assert.Empty(joined.Select(port => port.Shape).Intersect(new NShape[] { and, timer }));
                Assert.Equal(new NShape[] { and, timer }, new[] { line.StartPlug, line.EndPlug }.Select(plug => plug.InwardPort.Shape));
            });
        }

        /// <summary>
        /// A GT with input I1 joined to its first input and a constant to its second, selected
        /// with the constant's line by a region dragged around them, copied and pasted, comes
        /// again as a second GT joined to a second constant, whose first input takes a line from
        /// I1, and the scheme with both compiles.
        /// </summary>
        [Fact]
        public void AComparisonJoinedToItsConstantIsCopiedAndPasted()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var view = await NewProjectAsync(kernel, form);
                var layer = view.Document.ActiveLayer;
                var gt = PlaceFromPalette(form, view, "GT", 300, 100);
                var input = layer.Nodes.OfType<ElementInput>().First().PortConnections.Single();
                Connect(view, input, gt.PortConnections.First(port => port.TypePort == PortType.Input));
                await CommandsJobsTests.Press(form, "nCommand47");
                CommandsJobsTests.Place(view, new NPointF(gt.Bounds.Left - 30, gt.Bounds.Bottom));
                var constant = layer.Nodes.OfType<ElementConstant>().Single();
                Connect(view, constant.PortConnections.Single(), gt.PortConnections.Where(port => port.TypePort == PortType.Input).Last());
                var line = layer.Nodes.OfType<Connector>().Single(item => item.StartPlug.InwardPort.Shape == constant);
                Drag(view, new NPointF(gt.Bounds.Right + 10, gt.Bounds.Bottom + 10), new NPointF(constant.Bounds.Left - 10, gt.Bounds.Top - 10));
                Assert.Equal(new INNode[] { gt, constant, line }, view.Selection.Nodes.Cast<INNode>().OrderBy(node => node is Connector).ThenBy(node => node is ElementConstant));

                var pasted = await CopyAndPasteAsync(form);
                Assert.Equal(new[] { typeof(ElementConstant), typeof(ElementCompare) }, new[] { pasted.StartPlug, pasted.EndPlug }.Select(plug => plug.InwardPort.Shape.GetType()));
                Assert.Empty(new[] { pasted.StartPlug, pasted.EndPlug }.Select(plug => plug.InwardPort.Shape).Intersect(new NShape[] { gt, constant }));
                var free = ((Element)pasted.EndPlug.InwardPort.Shape).PortConnections.First(port => port.TypePort == PortType.Input);
                Connect(view, input, free);
                Assert.Single(layer.Nodes.OfType<Connector>(), item => item.EndPlug.InwardPort == free);
                var program = await view.CreateUserPrograms(CancellationToken.None);
                Assert.NotEqual(0, program.Program.CurrentInstructionCount);
            });
        }

        /// <summary>
        /// A note alone, clicked, is copied with Ctrl+C and pasted with Ctrl+V.
        /// </summary>
        [Fact]
        public void ANoteAloneIsCopiedAndPasted()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var layer = view.Document.ActiveLayer;
                await CommandsJobsTests.Press(form, "nCommand38");
                Click(view, new NPointF(150, 50));
                Click(view, layer.Nodes.OfType<NTextShape>().Single().Bounds.Center);
                foreach (var (menu, key) in new[] { ("menuCopy", Keys.C), ("menuPaste", Keys.V) })
                {
                    Assert.True(await MainWindow.Until(Field<NCommandContext>(form, menu).GetEnabled), menu);
                    Invoke(form, "OnKeyDown", new KeyEventArgs(Keys.Control | key));
                }
                Assert.True(await MainWindow.Until(() => layer.Nodes.OfType<NTextShape>().Count() == 2 || MainWindow.Messages.Any()));
                Assert.Empty(MainWindow.Messages);
                Clipboard.Clear();
            });
        }

        /// <summary>
        /// Copies the selection, holding one line, with Ctrl+C and pastes it with Ctrl+V; the line
        /// pasted, with no message.
        /// </summary>
        private static async Task<Connector> CopyAndPasteAsync(Form1 form)
        {
            var layer = form.GetProjectDocument().ActiveLayer;
            var lines = layer.Nodes.OfType<Connector>().ToList();
            foreach (var (menu, key) in new[] { ("menuCopy", Keys.C), ("menuPaste", Keys.V) })
            {
                Assert.True(await MainWindow.Until(Field<NCommandContext>(form, menu).GetEnabled), menu);
                Invoke(form, "OnKeyDown", new KeyEventArgs(Keys.Control | key));
            }
            Assert.True(await MainWindow.Until(() => layer.Nodes.OfType<Connector>().Count() == lines.Count + 1 || MainWindow.Messages.Any()));
            Assert.Empty(MainWindow.Messages);
            // Mono asks the clipboard's owner for its formats into one list that every thread
            // shares: the later windows of the test process find no owner to ask.
            Clipboard.Clear();
            return layer.Nodes.OfType<Connector>().Except(lines).Single();
        }

        /// <summary>
        /// Ctrl+N makes a new project for the device chosen, which is saved with a timer; Ctrl+O
        /// opens the file chosen in the open dialog.
        /// </summary>
        [Fact]
        public void CtrlNMakesANewProjectAndCtrlOOpensOne()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog, InfrastructureLayer.Adapters.Serialization.IShowOpenFileDialog>()
                .ToConstant(new SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                // The device-selection window cannot show under Mono: the user's choice stands in for it.
                form.Presenter.GetType().GetField("_selectDeviceService", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form.Presenter,
                    new DeviceAnswer(kernel.Get<IDeviceTargetRepository>().GetByDevValue("pr200.24.5").GetDeviceDescription()));
                Invoke(form, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.N));
                Assert.True(await MainWindow.Until(() => form.GetProjectDocument() != null));
                var created = form.GetProjectDocument();
                Assert.Equal("pr200.24.5", created.DeviceDescription.Dev);
                PlaceFromPalette(form, (DrawingView)created.GetMainView(), "TON", 300, 100);
                await form.SerializationPresenter.SaveProject(created, true);

                Invoke(form, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.O));
                Assert.True(await MainWindow.Until(() => form.GetProjectDocument() is { } opened && opened != created));
                Assert.Single(form.GetProjectDocument().ActiveLayer.Nodes.OfType<ElementTimerTON>());
                Assert.Empty(MainWindow.Messages);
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

        /// <summary>
        /// Runs the menu command once the window has enabled it.
        /// </summary>
        internal static async Task Execute(Form1 form, string menu)
        {
            var command = Field<NCommandContext>(form, menu);
            Assert.True(await MainWindow.Until(command.GetEnabled), menu);
            command.Execute(null);
        }

        internal sealed class SaveFileDialogAnswer : ApplicationLayer.IShowSaveFileDialog, InfrastructureLayer.Adapters.Serialization.IShowOpenFileDialog
        {
            private readonly string _fileName;

            public SaveFileDialogAnswer(string fileName)
            {
                _fileName = fileName;
            }

            public string Show(string title, string filter, int filterIndex, IWin32Window owner) => _fileName;
        }

        /// <summary>
        /// The user's choice in the device-selection window, which cannot show under Mono.
        /// </summary>
        private sealed class DeviceAnswer : ApplicationLayer.ISelectDeviceService
        {
            private readonly Jalmenex.ProgrammableRelay.DeviceDescription _device;

            public DeviceAnswer(Jalmenex.ProgrammableRelay.DeviceDescription device)
            {
                _device = device;
            }

            public Jalmenex.ProgrammableRelay.DeviceDescription AmongAllDevices(Jalmenex.ProgrammableRelay.DeviceDescription selectedDevice) => _device;

            public Jalmenex.ProgrammableRelay.DeviceDescription ByDeviceFamily(Jalmenex.ProgrammableRelay.DeviceDescription deviceDescription,
                Jalmenex.ProgrammableRelay.DeviceDescription connectedDevice) => _device;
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
        private static void Connect(DrawingView view, NPort from, NPort to) => Drag(view, from.Location, to.Location);

        /// <summary>
        /// Presses the left button at one point of the scheme and lets it go at another.
        /// </summary>
        private static void Drag(DrawingView view, NPointF from, NPointF to)
        {
            var start = view.SceneToDevice.TransformPoint(from);
            var end = view.SceneToDevice.TransformPoint(to);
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
        /// seconds, or in one of its submenus; the texts of the menu's items.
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
                var items = menu == null ? new ToolStripItem[0] : MenuItems(menu.Items).ToArray();
                shown.SetResult(items.Select(item => item.Text).ToArray());
                items.FirstOrDefault(item => item.Text == text)?.PerformClick();
                menu?.Close();
            };
            timer.Start();
            return shown.Task;
        }

        /// <summary>
        /// The items of the menu and of its submenus, each opened as the mouse opens it.
        /// </summary>
        private static IEnumerable<ToolStripItem> MenuItems(ToolStripItemCollection items)
        {
            foreach (var item in items.Cast<ToolStripItem>().ToList())
            {
                yield return item;
                if (item is not ToolStripDropDownItem { HasDropDownItems: true } dropDown)
                    continue;
                dropDown.ShowDropDown();
                foreach (var child in MenuItems(dropDown.DropDownItems))
                    yield return child;
            }
        }

        internal static void Invoke(Control control, string handler, EventArgs args)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });
        }
    }
}
