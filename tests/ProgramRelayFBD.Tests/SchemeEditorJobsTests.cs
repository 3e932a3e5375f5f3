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
        private static readonly List<bool> Analytics = new List<bool>();

        /// <summary>
        /// A new project with a timer connected to an input and a comment of its own is saved to a
        /// file; opened in the window and opened from the command line it holds the same scheme.
        /// </summary>
        [Fact(Skip = "opening runs the ST module's InitializeProgramCommand, which the ST module of issue 17 (h-st2) answers")]
        public void ANewProjectSavedAndOpenedAgainHoldsItsScheme()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            Func<DrawingDocument, string> describe = document => string.Join("; ", document.ActiveLayer.Nodes.OfType<Element>()
                    .Select(element => element.GetType().Name + " " + element.Property.Comment)
                    .Concat(document.ActiveLayer.Nodes.OfType<Connector>()
                        .Select(connector => connector.StartPlug.InwardPort.Shape.GetType().Name + ">" + connector.EndPlug.InwardPort.Shape.GetType().Name)));
            string saved = null;
            RunInMainWindow(new[] { "-hide" }, kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SaveFileDialogAnswer(file)), async (kernel, form, messages) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                var timer = PlaceFromPalette(form, view, "TON", 300, 100);
                Connect(view, document.ActiveLayer.Nodes.OfType<ElementInput>().First().PortConnections.Single(), timer.PortConnections.First());
                timer.Property.Comment = "pump delay";

                await form.SerializationPresenter.SaveProject(document, true);
                saved = describe(document);
                Assert.False(document.IsModified);

                await form.OpenProjectFileAsync(file);
                Assert.Empty(messages);
                Assert.Equal(saved, describe(form.GetProjectDocument()));
            });
            Assert.Contains("ElementTimerTON pump delay", saved);
            Assert.Contains("ElementInput>ElementTimerTON", saved);

            RunInMainWindow(new[] { "-hide", file }, null, async (kernel, form, _) =>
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
            RunInMainWindow(new[] { "-hide", file }, null, async (kernel, form, messages) =>
            {
                await WaitForAsync(() => messages.Any());
                Assert.Contains(messages, message => message.Contains(Properties.Resources.String27));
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
            RunInMainWindow(new[] { "-hide" }, null, async (kernel, form, _) =>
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

        private static async Task WaitForAsync(Func<bool> condition)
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

        private static async Task<DrawingView> NewProjectAsync(IKernel kernel, Form1 form)
        {
            var device = kernel.Get<IDeviceTargetRepository>().GetByDevValue("pr200.24.5").GetDeviceDescription();
            Assert.True(await form.CreateNewProjectAsync(device));
            return (DrawingView)form.GetActiveView();
        }

        /// <summary>
        /// Drags the master of the palette onto the view at the given point of the view, as the
        /// mouse does; the element that it leaves on the scheme.
        /// </summary>
        private static Element PlaceFromPalette(Form1 form, DrawingView view, string masterName, int x, int y)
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

        private static void Invoke(Control control, string handler, EventArgs args)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });
        }

        /// <summary>
        /// Builds the kernel as Program.Main does, shows its Form1 on an STA thread and runs the job
        /// once the window is shown; the window closes after it. Each message
        /// box that the program shows meanwhile is answered No and its text kept for the job.
        /// </summary>
        private static void RunInMainWindow(string[] args, Action<IKernel> rebind, Func<IKernel, Form1, List<string>, Task> job)
        {
            lock (Analytics)
            {
                if (!Analytics.Any())
                {
                    ProgramRelayFBD.Analytics.AnalyticsFacade.Initialize(new ProgramRelayFBD.Analytics.CombinedAnalyticsDecorator(
                        new ProgramRelayFBD.Analytics.IAnalytics[] { new ProgramRelayFBD.Analytics.GoogleAnalytics(), new ProgramRelayFBD.Analytics.YandexAnalytics() }));
                    Analytics.Add(true);
                }
            }
            Exception failure = null;
            var messages = new List<string>();
            var thread = new Thread(() =>
            {
                try
                {
                    using (var kernel = new StandardKernel(new MainInjectModule(args)))
                    using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
                    {
                        rebind?.Invoke(kernel);
                        timer.Tick += (_, _) =>
                        {
                            foreach (var box in Application.OpenForms.Cast<Form>().Where(item => item.GetType().Name == "MessageBoxForm").ToList())
                            {
                                messages.Add(string.Join(" ", Descendants(box).Select(control => control.Text)));
                                box.DialogResult = DialogResult.No;
                            }
                        };
                        timer.Start();
                        var form = kernel.Get<Form1>();
                        form.Shown += async (_, _) =>
                        {
                            try
                            {
                                await job(kernel, form, messages);
                            }
                            catch (Exception exception)
                            {
                                failure = exception;
                            }
                            finally
                            {
                                form.Close();
                            }
                        };
                        Application.Run(form);
                    }
                }
                catch (Exception exception)
                {
                    failure ??= exception;
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the main window did not close");
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        private static IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
    }
}
