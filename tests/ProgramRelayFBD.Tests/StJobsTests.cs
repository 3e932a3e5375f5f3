using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommandProcessor;
using Jalmenex.ProgrammableRelay;
using Jalmenex.STEditor.Infrastructure.Adapters;
using Ninject;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.PresentationLayer;
using STContext.Messages;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// The ST jobs as the kernel of Main joins them: the proxy composes the ST module from the
    /// program's folder and hands it the logic processor of the window's presenter; the module's
    /// events reach the program on the window's thread.
    /// </summary>
    public class StJobsTests
    {
        /// <summary>
        /// The errors of the program's event handlers, which the aggregator would drop.
        /// </summary>
        private sealed class HandlerErrors : IEventHandlingErrorLogger
        {
            public Exception First;
            public void Write(Exception ex) => First ??= ex;
        }

        private sealed class Events : IEventAggregator
        {
            public void Publish(Event @event)
            {
            }

            public IDisposable RegisterHandler(IEventHandler handler) => throw new NotSupportedException();
        }

        private sealed class LogicProcessor : ICommandProcessor
        {
            public CommandResult Handle(Command command) => SuccessfulResult.Instance;
        }

        /// <summary>
        /// Runs the job on the main window; an error of an event's handler fails it.
        /// </summary>
        private static void OnMainWindow(Func<Form1, IKernel, Task> job)
        {
            var handlerErrors = new HandlerErrors();
            MainWindow.Run(async (kernel, form) =>
            {
                try
                {
                    await job(form, kernel);
                }
                finally
                {
                    if (handlerErrors.First != null)
                    {
                        ExceptionDispatchInfo.Capture(handlerErrors.First).Throw();
                    }
                }
            }, kernel => ((EventAggregator)kernel.Get<IEventAggregator>()).Logger = handlerErrors);
        }

        /// <summary>
        /// Composes the proxy's module with the proxy's exports from the module's own type, as
        /// StModuleTests does: the test's folder, where the proxy's catalog looks, also holds the
        /// add-on that UpdatesJobsTests exports as a command processor.
        /// </summary>
        private static StContextProcessorProxy Compose(StContextProcessorProxy proxy, IEventAggregator events)
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(StModuleProcessor)));
            AttributedModelServices.ComposeExportedValue(container, "STModule", proxy.LogicCommandProcessor);
            AttributedModelServices.ComposeExportedValue(container, "STModule", events);
            AttributedModelServices.ComposeParts(container, proxy);
            return proxy;
        }

        private static byte[] Words(params uint[] words) => words.SelectMany(BitConverter.GetBytes).ToArray();

        private static T Handle<T>(ICommandProcessor processor, Command command) where T : CommandResult =>
            processor.Handle(command).ThrowIfCommandExecutedWithException().As<T>();

        [Fact]
        public void StFunction_CreatedFromTheMainWindow_IsSavedCompiledSimulatedAndShownInSimulation()
        {
            OnMainWindow(async (form, kernel) =>
            {
                var functions = kernel.Get<IFunctionRepository>();
                var stModule = Compose(kernel.Get<StContextProcessorProxy>(), kernel.Get<IEventAggregator>());
                await MainWindow.NewProjectAsync(kernel, form);
                form.Presenter.CreateStFunction();
                Assert.True(await MainWindow.Until(() => functions.LoadAll().Any()));
                var function = functions.LoadAll().Single();
                var id = function.UniqueId;

                Handle<CommandResult>(stModule, new SaveFunctionCommand(id));
                var compiled = Handle<CompileAllFunctionsResult>(stModule, new CompileAllFunctionsCommand()).Functions.Single();
                // The result slot, then the input.
                byte[] Simulate(uint input) => Handle<SimulateFunctionResult>(stModule, new SimulateFunctionCommand(id, Words(0, input), 0, DateTime.Now)).Stack;
                Assert.Equal(("Function1", VariableType.BOOL), (function.Name, function.Output.DataType));
                Assert.Equal(id, compiled.FunctionId);
                Assert.Equal(Words(1), Simulate(1));
                Assert.Equal(Words(0), Simulate(0));

                // The project is opened again: its tabs and the module's editors are closed; an editor
                // the module opens during the simulation asks the program to show its tab.
                form.Presenter.RemoveTabByStCodeElementId(id);
                new InitializeProgramAfterDeserializationCommand(stModule, functions, kernel.Get<IFunctionBlockRepository>(),
                    kernel.Get<ISystemFunctionBlockSourceLoader>(), kernel.Get<ISystemFunctionSourceLoader>()).Execute();
                Handle<CommandResult>(stModule, new SwitchToSimulationModeCommand());
                Handle<CommandResult>(stModule, new NavigateCommand(id, new NavigationData(1, 1, 1, 5)));

                var tab = form.Presenter.GetTabByCalledProgramElementId(id);
                Assert.NotNull(tab);
                Assert.Same(tab, form.DockManager.DocumentManager.ActiveDocument);
            });
        }

        /// <summary>
        /// An ST function made in a new project is exported by File → Export to the file that the
        /// dialog answers (its template holds the function, its metadata the function's) and
        /// File → Import brings it into another new project.
        /// </summary>
        [Fact]
        public void StFunction_ExportedFromTheMainWindow_IsWrittenToItsFileAndImportedIntoAnotherProject()
        {
            var dialogs = new FileDialogs(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".fst"));
            DomainLayer.ST.Function function = null;
            MainWindow.Run(rebind: kernel =>
            {
                MainWindow.JoinStModule(kernel);
                kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(dialogs);
                kernel.Rebind<InfrastructureLayer.Adapters.Serialization.IShowOpenFileDialog>().ToConstant(dialogs);
            }, job: async (kernel, form) =>
            {
                var functions = kernel.Get<IFunctionRepository>();
                await MainWindow.NewProjectAsync(kernel, form);
                form.Presenter.CreateStFunction();
                Assert.True(await MainWindow.Until(() => functions.LoadAll().Any()));
                function = functions.LoadAll().Single();
                ((Nevron.UI.WinForm.Controls.NCommandContext)typeof(Form1).GetField("menuExportToFile",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form)).Execute(null);
                Assert.True(await MainWindow.Until(() => System.IO.File.Exists(dialogs.FileName) || MainWindow.Messages.Any()));
                Assert.Empty(MainWindow.Messages);

                await MainWindow.NewProjectAsync(kernel, form);
                Assert.Empty(functions.LoadAll());
                MainWindow.Messages.Clear();
                ((Nevron.UI.WinForm.Controls.NCommandContext)typeof(Form1).GetField("menuImportMacro",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form)).Execute(null);
                Assert.True(await MainWindow.Until(() => functions.LoadAll().Any() || MainWindow.Messages.Any()));
                Assert.Empty(MainWindow.Messages);
                Assert.Equal(function.Name, functions.LoadAll().Single().Name);
            });

            using var file = Ionic.Zip.ZipFile.Read(dialogs.FileName);
            string Entry(string name)
            {
                using var reader = new System.IO.StreamReader(file[name].OpenReader());
                return reader.ReadToEnd();
            }
            Assert.Contains($"\"Name\": \"{function.Name}\"", Entry("Template"));
            Assert.Contains(function.UniqueId.ToString(), Entry("MetaData"));
        }

        private sealed class FileDialogs : ApplicationLayer.IShowSaveFileDialog, InfrastructureLayer.Adapters.Serialization.IShowOpenFileDialog
        {
            public readonly string FileName;
            public FileDialogs(string fileName) => FileName = fileName;
            public string Show(string title, string filter, int filterIndex, IWin32Window owner) => FileName;
        }

        /// <summary>
        /// The system functions and blocks that the program's loaders read compile in the module,
        /// a user function calls one and a timer block counts the time of the simulation.
        /// </summary>
        [Fact]
        public void SystemFunctionsAndBlocks_LoadedByTheProgram_AreCalledAndSimulated()
        {
            using var kernel = new StandardKernel(new MainInjectModule(new[] { "-hide" }));
            // The kernel's aggregator would make its window context on this thread, beside the test
            // process's window thread.
            var events = new Events();
            var stModule = Compose(new StContextProcessorProxy(events) { LogicCommandProcessor = new LogicProcessor() }, events);
            var root = Guid.NewGuid();
            var source = "FUNCTION root : REAL;\nVAR_INPUT\n  x : REAL;\nEND_VAR\n  root := SQRT(x) + udint_to_real(Factorial(3));\nEND_FUNCTION";

            var blocks = Handle<InitializeProgramResult>(stModule, new InitializeProgramCommand(
                new[] { new UserSourceDocument(new SourceDocument(source, root.ToString()), root) }, new UserSourceDocument[0],
                kernel.Get<ISystemFunctionBlockSourceLoader>().LoadAll().Select(StContextTranslator.To),
                kernel.Get<ISystemFunctionSourceLoader>().LoadAll().Select(StContextTranslator.To))).StandartdFunctionBlocks;
            Handle<CommandResult>(stModule, new CompileProgramCommand(1));
            var result = Handle<SimulateFunctionResult>(stModule, new SimulateFunctionCommand(root,
                Words(0, BitConverter.ToUInt32(BitConverter.GetBytes(9f), 0)), 0, DateTime.Now)).Stack;
            var template = blocks.Single(block => block.Name == "TON");
            var ton = template.Id;
            var q = template.Outputs.Single(output => output.Name == "Q").VariableIndex;
            // Every variable of the instance at the first step, IN and PT first; the times are milliseconds.
            uint Step(uint time, params uint[] variables) => BitConverter.ToUInt32(Handle<SimulateFunctionBlockResult>(stModule,
                new SimulateFunctionBlockCommand(variables.Select((value, i) => new SimulationVariable(i, 7, Words(value), 4, ton.ToString())),
                    ton, 7, time, DateTime.Now)).Variables.Single(item => item.VariableIndex == q).Value, 0);

            Assert.Equal(16, blocks.Count);
            Assert.Equal(9f, BitConverter.ToSingle(result, 0));
            Assert.Equal(0u, Step(1000, 1, 100, 0, 0, 0, 0));
            Assert.Equal(0u, Step(1050));
            Assert.Equal(1u, Step(1100));
        }
    }
}
