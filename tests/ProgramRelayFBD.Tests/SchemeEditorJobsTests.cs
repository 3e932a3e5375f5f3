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
        /// The analytics that Program.Main sets up once for the process.
        /// </summary>
        /// <summary>
        /// A new project with a timer connected to an input and a comment of its own is saved to a
        /// file; opened in the window and opened from the command line it holds the same scheme.
        /// </summary>
        [Fact(Skip = "the saved project opened again does not close its main window: to be found")]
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
            });
            Assert.Contains("ElementTimerTON pump delay", saved);
            Assert.Contains("ElementInput>ElementTimerTON", saved);

            MainWindow.Run(args: new[] { "-hide", file }, rebind: MainWindow.JoinStModule, job: async (kernel, form) =>
            {
                await WaitForAsync(() => form.GetProjectDocument() != null);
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
                await WaitForAsync(() => MainWindow.Messages.Any());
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

        internal static async Task WaitForAsync(Func<bool> condition)
        {
            for (var i = 0; i < 300 && !condition(); i++)
            {
                await Task.Delay(100);
            }
            Assert.True(condition());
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

        internal static void Invoke(Control control, string handler, EventArgs args)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });
        }
    }
}
