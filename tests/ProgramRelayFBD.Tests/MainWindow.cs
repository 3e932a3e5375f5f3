using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommandProcessor;
using Ionic.Zip;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.STEditor.Infrastructure.Adapters;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Ninject;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.PresentationLayer;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestFramework("ProgramRelayFBD.Tests.WindowTestFramework", "ProgramRelayFBD.Tests")]

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// Runs a job in the main window that the kernel makes as Program.Main does (with its analytics,
    /// command line, "-hide" unless given, and Program.MainForm), on the one thread
    /// of the test process that shows main windows (MainWindowThread).
    /// </summary>
    internal static class MainWindow
    {
        /// <summary>
        /// The texts of the program's message boxes that showed during the job, each answered No
        /// where asked, else OK; other dialogs are the job's own, or onDialog's.
        /// </summary>
        public static List<string> Messages { get; } = new List<string>();

        private static bool _analyticsInitialized;
        private static SynchronizationContext _windowContext;

        public static void Run(Func<IKernel, Form1, Task> job, Action<IKernel> rebind = null, Func<Form, bool> onDialog = null,
            string[] args = null)
        {
            lock (Messages)
            {
                if (!_analyticsInitialized)
                {
                    AnalyticsFacade.Initialize(new CombinedAnalyticsDecorator(new IAnalytics[] { new GoogleAnalytics(), new YandexAnalytics() }));
                    _analyticsInitialized = true;
                }
            }
            var failure = RunHere(job, rebind, onDialog, args ?? new[] { "-hide" });
            Assert.True(failure == null, failure);
        }

        /// <summary>
        /// Makes a new project for the device that ships with the program, as File → New does.
        /// </summary>
        public static async Task<DrawingDocument> NewProjectAsync(IKernel kernel, Form1 form, string dev = "pr200.24.5")
        {
            Assert.True(await form.CreateNewProjectAsync(kernel.Get<IDeviceTargetRepository>().GetByDevValue(dev).GetDeviceDescription()));
            return form.GetProjectDocument();
        }

        /// <summary>
        /// The ST module, through which the simulation compiles the ST programs of the scheme,
        /// joined to the kernel's proxy from the module's own type as StModuleTests does: the
        /// proxy's catalog of the program's folder cannot be read under Mono.
        /// </summary>
        public static void JoinStModule(IKernel kernel)
        {
            var proxy = kernel.Get<StContextProcessorProxy>("StContext");
            proxy.LogicCommandProcessor ??= new LogicProcessor();
            var container = new CompositionContainer(new TypeCatalog(typeof(StModuleProcessor)));
            AttributedModelServices.ComposeExportedValue(container, "STModule", proxy.LogicCommandProcessor);
            AttributedModelServices.ComposeExportedValue(container, "STModule", kernel.Get<IEventAggregator>());
            AttributedModelServices.ComposeParts(container, proxy);
        }

        private sealed class LogicProcessor : ICommandProcessor
        {
            public CommandResult Handle(Command command) => SuccessfulResult.Instance;
        }

        /// <summary>
        /// A device packet installed for the user, as the program reads packets: the description of
        /// the device with the files given (texts or bytes), and the (empty) utilities packet its family names;
        /// both are removed when the result is disposed.
        /// </summary>
        public static IDisposable InstallPacket(DeviceDescription description, params (string Name, object Content)[] files)
        {
            var packet = Path.Combine(Application.UserAppDataPath, "BinPackets", description.Dev + ".zip");
            var utils = Path.Combine(Brand.Current.UserApplicationDataPath, NativeMethods.ApplicationProductVersion, "Utils",
                "Utils_v" + ((ContainersVer2System)description.DeviceFamily).UtilsPacketVersion + ".zip");
            Directory.CreateDirectory(Path.GetDirectoryName(packet));
            Directory.CreateDirectory(Path.GetDirectoryName(utils));
            using (var zip = new ZipFile())
                zip.Save(utils);
            using (var zip = new ZipFile())
            {
                using var stream = new MemoryStream();
                DeviceDescriptionSerializer.CreateInstance().Serialize(stream, description);
                zip.AddEntry(description.Dev + ".tag", stream.ToArray());
                foreach (var file in files)
                    if (file.Content is byte[] bytes)
                        zip.AddEntry(file.Name, bytes);
                    else
                        zip.AddEntry(file.Name, (string)file.Content);
                zip.Save(packet);
            }
            return new EventRegistrationRemover(() =>
            {
                File.Delete(packet);
                File.Delete(utils);
            });
        }

        /// <summary>
        /// Drags the first master of the library whose element matches onto the scheme, as the
        /// view's drag-and-drop tool takes it, and gives back the element that lands there.
        /// </summary>
        public static T Drop<T>(Form1 form, DrawingView view, Func<T, bool> match) where T : Element
        {
            var master = form.libraryBrowser.Bands.OfType<NLibraryGroup>()
                .SelectMany(group => group.Document.ChildNodes.OfType<NMaster>())
                .First(item => item.ChildNodes.OfType<T>().Any(match));
            var tool = view.Controller.Tools.OfType<NMyDragDropTargetTool>().Single();
            var data = new DataObject("Library Data Object", master);
            var args = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
            Assert.True(tool.ProcessDragEnter(args));
            Assert.True(tool.ProcessDragDrop(args));
            return view.Selection.Nodes.OfType<T>().Single();
        }

        /// <summary>
        /// Lets the window's thread run until the condition holds, for at most 30 seconds; whether it holds.
        /// </summary>
        public static async Task<bool> Until(Func<bool> condition)
        {
            for (var i = 0; i < 300 && !condition(); i++)
            {
                await Task.Delay(100);
            }
            return condition();
        }

        public static IEnumerable<Control> Controls(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(item => new[] { item }.Concat(Controls(item)));
        }

        private static string RunHere(Func<IKernel, Form1, Task> job, Action<IKernel> rebind, Func<Form, bool> onDialog, string[] args)
        {
            Exception failure = null;
            Messages.Clear();
            var done = MainWindowThread.Run(() =>
            {
                try
                {
                    using var kernel = new StandardKernel(new MainInjectModule(args));
                    rebind?.Invoke(kernel);
                    var form = kernel.Get<Form1>();
                    _windowContext = SynchronizationContext.Current;
                    typeof(Program).GetProperty("MainForm", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, form);
                    using var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    var seen = new HashSet<Form>();
                    timer.Tick += (_, _) =>
                    {
                        foreach (var dialog in Application.OpenForms.Cast<Form>().Where(item => item != form && item.Modal).ToList())
                        {
                            // A box is answered when the job has left it open for a tick.
                            if (onDialog?.Invoke(dialog) == true || dialog.GetType().Name != "MessageBoxForm" || seen.Add(dialog))
                                continue;
                            Messages.Add(string.Join(" ", Controls(dialog).Select(item => item.Text)));
                            var answers = Controls(dialog).OfType<Button>().Select(item => item.DialogResult).ToList();
                            dialog.DialogResult = answers.Contains(DialogResult.No) ? DialogResult.No : DialogResult.OK;
                        }
                    };
                    timer.Start();
                    form.Shown += async (_, _) =>
                    {
                        try
                        {
                            await job(kernel, form);
                        }
                        catch (Exception exception)
                        {
                            failure = exception;
                        }
                        finally
                        {
                            // The job's last step may run inside the loop of a box that the timer has answered: under
                            // Mono a main window closed inside the loop of another window never ends its own loop.
                            await Until(() => !seen.Concat(Application.OpenForms.Cast<Form>()).Any(item => item != form && item.Modal));
                            form.Close();
                        }
                    };
                    Application.Run(form);
                }
                catch (Exception exception)
                {
                    failure ??= exception;
                }
            });

            if (!done)
            {
                var open = Application.OpenForms.Cast<Form>().ToList();
                // The window thread is let go for the next job.
                _windowContext?.Post(_ => Application.ExitThread(), null);
                return "the main window did not close; open: " + string.Join(", ",
                    open.Select(item => item.GetType().Name + (item.Modal ? " (modal) " : " ") + item.Text)) + "; " + MainWindowThread.Stack();
            }
            return failure?.ToString();
        }
    }

    /// <summary>
    /// Makes the first control of the test process on MainWindowThread before any test runs: under Mono
    /// every window's synchronization context posts to the thread of the process's first control, and a
    /// test that made one on its own thread first left every later main window without its continuations.
    /// </summary>
    public sealed class WindowTestFramework : XunitTestFramework
    {
        public WindowTestFramework(IMessageSink messageSink) : base(messageSink)
        {
            MainWindowThread.Run(() => new Control().Dispose());
        }
    }

    /// <summary>
    /// The one STA thread that shows the program's main windows in the test process, one after
    /// another: under Mono the windows' synchronization context posts to the thread that made the
    /// first control of the process (WindowTestFramework makes it here), so a window on another
    /// thread never gets its continuations.
    /// </summary>
    internal static class MainWindowThread
    {
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static MainWindowThread()
        {
            var thread = new Thread(() =>
            {
                foreach (var work in Work.GetConsumingEnumerable())
                {
                    work();
                }
            }) { IsBackground = true, Name = nameof(MainWindowThread) };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static bool Run(Action work)
        {
            var done = new ManualResetEventSlim();
            Work.Add(() =>
            {
                try
                {
                    work();
                }
                finally
                {
                    done.Set();
                }
            });
            return done.Wait(TimeSpan.FromMinutes(3));
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int getpid();

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int kill(int pid, int signal);

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int dup(int descriptor);

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int dup2(int descriptor, int into);

        /// <summary>
        /// Where the thread stands, from the dump of the threads that Mono writes to the standard
        /// output on SIGQUIT (led into a file meanwhile), to tell where a job that did not end hangs.
        /// </summary>
        public static string Stack()
        {
            var file = Path.GetTempFileName();
            using (var dump = File.OpenWrite(file))
            {
                var output = dup(1);
                dup2((int)dump.SafeFileHandle.DangerousGetHandle(), 1);
                kill(getpid(), 3);
                Thread.Sleep(2000);
                dup2(output, 1);
            }
            var text = File.ReadAllText(file);
            var start = text.IndexOf("\"" + nameof(MainWindowThread) + "\"", StringComparison.Ordinal);
            var end = start < 0 ? -1 : text.IndexOf("\n\n", start, StringComparison.Ordinal);
            return start < 0 ? text : text.Substring(start, (end < 0 ? text.Length : end) - start);
        }
    }
}
