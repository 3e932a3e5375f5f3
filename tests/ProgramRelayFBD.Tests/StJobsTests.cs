using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommandProcessor;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.STEditor.Infrastructure.Adapters;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Ninject;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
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
        /// Runs the job on the main window; an error of an event's handler, which the program shows
        /// in a message box, fails it.
        /// </summary>
        private static void OnMainWindow(Func<Form1, IKernel, Task> job, Action<IKernel> rebind = null)
        {
            MainWindow.Run(async (kernel, form) =>
            {
                await job(form, kernel);
                Assert.Empty(MainWindow.Messages);
            }, rebind);
        }

        /// <summary>
        /// A device whose description allows ST, installed for the user in a device packet (no
        /// description that the program ships allows it): pr200.24.5 with containers of version 2.
        /// </summary>
        internal static IDisposable InstallStDevice()
        {
            var description = DeviceDescription.LoadDescription(new Jalmenex.ExternalData.SourceData().GetResource("Jalmenex.ExternalData.PR200.24.5.tag"));
            description.Dev = StDevice;
            description.Name = "PR200-ST";
            description.StSupported = true;
            description.DeviceFamily = new ContainersVer2System { BaseDirectory = StDevice, UtilsPacketVersion = "1.0.3" };
            return MainWindow.InstallPacket(description);
        }

        internal const string StDevice = "pr200-st";

        /// <summary>
        /// Creates a function (Ctrl+Shift+F) or a function block (Ctrl+Shift+B) as the menu does and
        /// types its source in its editor; gives back its id once the program has taken the source.
        /// </summary>
        private static async Task<Guid> CreateAsync(Form1 form, IKernel kernel, string command, string source)
        {
            var functions = kernel.Get<IFunctionRepository>();
            var blocks = kernel.Get<IFunctionBlockRepository>();
            var known = functions.LoadAll().Select(item => item.UniqueId).Concat(blocks.LoadAll().Select(item => item.UniqueId)).ToList();
            var context = (NCommandContext)typeof(Form1).GetField(command, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            Assert.True(context.GetEnabled());
            context.GetCommands().First().PerformClick();
            Guid? Created() => functions.LoadAll().Select(item => item.UniqueId).Concat(blocks.LoadAll().Select(item => item.UniqueId))
                .Except(known).Cast<Guid?>().SingleOrDefault();
            Assert.True(await MainWindow.Until(() => Created() != null));
            var id = Created().Value;
            Type(form, id, source);
            var name = source.Split(' ', '\n')[1];
            Assert.True(await MainWindow.Until(() => functions.LoadByUniqueId(id)?.Name == name || blocks.LoadByUniqueId(id)?.Name == name));
            return id;
        }

        /// <summary>
        /// Types the source in the editor on the unit's tab; the compile that follows an edit takes it.
        /// </summary>
        private static void Type(Form1 form, Guid id, string source)
        {
            var editor = (Jalmenex.STEditor.Editor.EditorView)((InfrastructureLayer.Adapters.ST.EditorAdapter)form.Presenter.GetTabByCalledProgramElementId(id).Client).Child;
            ((System.Windows.Controls.DockPanel)editor.Content).Children.OfType<System.Windows.Controls.TextBox>().Single().Text = source;
            form.SetNeedUpdateProgramImmediately();
        }

        private const string ReachedSource = "FUNCTION Reached : BOOL;\nVAR_INPUT\n    count : UDINT;\n    enable : BOOL;\nEND_VAR\n" +
            "    Reached := enable AND (count > 2);\nEND_FUNCTION\n";

        private const string EdgesSource = "FUNCTION_BLOCK Edges\nVAR_INPUT\n    pulse : BOOL;\nEND_VAR\nVAR_OUTPUT\n    count : UDINT;\nEND_VAR\n" +
            "VAR\n    last : BOOL;\nEND_VAR\n    IF pulse AND NOT last THEN\n        count := count + 1;\n    END_IF;\n    last := pulse;\nEND_FUNCTION_BLOCK\n";

        /// <summary>
        /// A new project of the ST device whose scheme counts the rising edges of I1 in a block of
        /// its own and turns Q1 on from the third edge while I2 is on, through a function with an
        /// integer and a Boolean pin; both are written in the window and placed from the library.
        /// </summary>
        private static async Task<(DrawingView View, ElementInput[] Inputs, ElementOutput Output)> CounterSchemeAsync(Form1 form, IKernel kernel)
        {
            MainWindow.JoinStModule(kernel);
            await MainWindow.NewProjectAsync(kernel, form, StDevice);
            var document = form.GetProjectDocument();
            await CreateAsync(form, kernel, "_createStFunctionCommandContext", ReachedSource);
            await CreateAsync(form, kernel, "_createStFunctionBlockCommandContext", EdgesSource);
            Assert.True(await MainWindow.Until(() => Function(kernel, "Reached")?.GetInputs().Count() == 2
                && kernel.Get<IFunctionBlockRepository>().LoadByName("Edges") != null));

            // Back on the scheme's tab, the library shows the ST tabs of the scheme.
            form.DockManager.DocumentManager.ActiveDocument = form.DockManager.DocumentManager.Documents.First();
            var view = (DrawingView)document.GetMainView();
            var reached = MainWindow.Drop<StFunctionElement>(form, view, _ => true);
            var edges = MainWindow.Drop<StFunctionBlockElement>(form, view, _ => true);
            var inputs = document.ActiveLayer.Nodes.OfType<ElementInput>().Take(2).ToArray();
            var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
            PortConnection Port(Element element, PortType type, int index = 0) => element.PortConnections.Where(port => port.TypePort == type).ElementAt(index);
            document.Connect(Port(inputs[0], PortType.Output), Port(edges, PortType.Input), Connector.Factory);
            document.Connect(Port(edges, PortType.Output), Port(reached, PortType.Input, 0), Connector.Factory);
            document.Connect(Port(inputs[1], PortType.Output), Port(reached, PortType.Input, 1), Connector.Factory);
            document.Connect(Port(reached, PortType.Output), Port(output, PortType.Input), Connector.Factory);
            return (view, inputs, output);
        }

        private static DomainLayer.ST.Function Function(IKernel kernel, string name) =>
            kernel.Get<IFunctionRepository>().LoadAll().SingleOrDefault(item => item.Name == name);

        /// <summary>
        /// The scheme compiled as the window compiles it, with no message of the compiler. The
        /// compile that the window has queued after an edit or the open is stopped first, as the
        /// window does before it compiles for the simulation: the ST handlers of two compiles would
        /// build each other's blocks.
        /// </summary>
        private static async Task CompileAsync(Form1 form, DrawingView view)
        {
            var compiler = ((DrawingDocument)view.Document).CreateCompiler(view, true);
            Jalmenex.Compiling.ProgramItem compiled = null;
            compiler.CompletedAnalysis += (_, item) => compiled = item;
            await form.Presenter.CancelCompilationTask();
            await form.Presenter.RunCompilerWithCancellation(compiler, CancellationToken.None);
            Assert.NotEqual(0, compiled.Program.CurrentInstructionCount);
            Assert.Null(((DomainLayer.Compilers.CompilerErrorData)form.stripTableLayoutPanel.GetControlFromPosition(0, 0).Tag)?.Nodes.FirstOrDefault());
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
        /// A function with an integer and a Boolean pin and a block with state (an edge counter),
        /// written in the window for a device that allows ST, keep their pins; placed on the scheme
        /// they compile, and the simulation steps the block: Q1 comes on at the third rising edge of
        /// I1 while I2 is on, and the blocks show their outputs (the count, then Q1 off once I2 is).
        /// </summary>
        [Fact]
        public void StFunctionAndBlockWrittenInTheWindow_CountTheEdgesInTheSchemesSimulation()
        {
            using var device = InstallStDevice();
            OnMainWindow(async (form, kernel) =>
            {
                var (view, inputs, output) = await CounterSchemeAsync(form, kernel);
                Assert.Equal(new[] { ("count", VariableType.UInt), ("enable", VariableType.Bool) },
                    Function(kernel, "Reached").GetInputs().Select(item => (item.Name, item.DataType)));
                var edges = kernel.Get<IFunctionBlockRepository>().LoadByName("Edges");
                Assert.Equal(("count", VariableType.UInt), edges.Outputs.Select(item => (item.Name, item.DataType)).Single());
                Assert.Contains(("last", VariableType.Bool), edges.Variables.Select(item => (item.Name, item.Type)));

                await CompileAsync(form, view);
                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator);
                var simulation = view.GetSimulatorService();
                var states = new List<bool>();
                async Task Click(ElementInput input, bool record = false)
                {
                    input.OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), input));
                    await view.RunSimulateStep();
                    if (record)
                        states.Add(((byte[])((BaseVariable)simulation.GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator).Any(item => item != 0));
                }
                await Click(inputs[1]);
                for (var edge = 0; edge < 3; edge++)
                {
                    await Click(inputs[0], true);
                    await Click(inputs[0]);
                }
                await Click(inputs[1], true);
                Assert.Equal(new[] { false, false, true, false }, states);
                var blocks = new Element[] { view.Document.ActiveLayer.Nodes.OfType<StFunctionBlockElement>().Single(), view.Document.ActiveLayer.Nodes.OfType<StFunctionElement>().Single() };
                await MainWindow.Until(() => blocks.Select(block => block.OutputValueShapes.Single().Text).SequenceEqual(new[] { "3", "0" }));
                Assert.True(blocks.All(block => block.OutputValueShapes.Single().Visible));
                Assert.Equal(new[] { "3", "0" }, blocks.Select(block => block.OutputValueShapes.Single().Text));
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// The block of the counter scheme made a macro: the scheme switches to the simulation,
        /// and Q1 comes on at the third rising edge of I1 while I2 is on.
        /// </summary>
        [Fact]
        public void StFunctionBlockInAMacro_CountsTheEdgesInTheSimulation()
        {
            using var device = InstallStDevice();
            OnMainWindow(async (form, kernel) =>
            {
                var (view, inputs, output) = await CounterSchemeAsync(form, kernel);
                await MacroJobsTests.MakeMacroAsync(form, view, view.Document.ActiveLayer.Nodes.OfType<StFunctionBlockElement>().Single());
                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator);
                foreach (var input in new[] { inputs[1] }.Concat(Enumerable.Repeat(inputs[0], 5)))
                {
                    input.OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), input));
                    await view.RunSimulateStep();
                }
                Assert.Contains(((byte[])((BaseVariable)view.GetSimulatorService().GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator), item => item != 0);
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// The counter scheme with a second instance of the block, on I3 and Q2.
        /// </summary>
        private static async Task<(DrawingView View, ElementInput[] Inputs)> TwoInstancesSchemeAsync(Form1 form, IKernel kernel)
        {
            var (view, inputs, _) = await CounterSchemeAsync(form, kernel);
            var document = (DrawingDocument)view.Document;
            var second = MainWindow.Drop<StFunctionBlockElement>(form, view, _ => true);
            document.Connect(document.ActiveLayer.Nodes.OfType<ElementInput>().ElementAt(2).PortConnections.Single(),
                second.PortConnections.First(port => port.TypePort == PortType.Input), Connector.Factory);
            document.Connect(second.PortConnections.First(port => port.TypePort == PortType.Output),
                document.ActiveLayer.Nodes.OfType<ElementOutput>().ElementAt(1).PortConnections.Single(), Connector.Factory);
            return (view, inputs);
        }

        /// <summary>
        /// A scheme with a second instance of the block, on I3 and Q2, simulates again once its
        /// simulation has been left: each simulation counts its instances from the first.
        /// </summary>
        [Fact]
        public void StFunctionBlockOfTwoInstances_SimulatesAgainAfterTheSimulationIsLeft()
        {
            using var device = InstallStDevice();
            OnMainWindow(async (form, kernel) =>
            {
                var (view, inputs) = await TwoInstancesSchemeAsync(form, kernel);
                for (var run = 0; run < 2; run++)
                {
                    await form.Presenter.SwitchSimulationMode(form);
                    Assert.True(view.IsEnabledSimulator);
                    inputs[0].OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), inputs[0]));
                    await view.RunSimulateStep();
                    await form.Presenter.SwitchSimulationMode(form);
                    Assert.False(view.IsEnabledSimulator);
                }
            });
        }

        /// <summary>
        /// Simulation → Stop on the scheme with two instances of the block, started and paused after
        /// two pulses counted by the first, starts both from their initial values with no message:
        /// the next pulse counts one.
        /// </summary>
        [Fact]
        public void StFunctionBlockOfTwoInstances_StoppedInTheSimulation_CountsFromTheStart()
        {
            using var device = InstallStDevice();
            OnMainWindow(async (form, kernel) =>
            {
                var (view, inputs) = await TwoInstancesSchemeAsync(form, kernel);
                var simulation = view.GetSimulatorService();
                void Execute(string command) => ((NCommandContext)typeof(Form1).GetField(command, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Execute(null);
                async Task Pulse()
                {
                    for (var click = 0; click < 2; click++)
                    {
                        inputs[0].OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), inputs[0]));
                        await view.RunSimulateStep();
                    }
                }
                await form.Presenter.SwitchSimulationMode(form);
                var count = view.Document.ActiveLayer.Nodes.OfType<StFunctionBlockElement>().First().OutputValueShapes.Single();
                Execute("menuStartSimulator");
                Execute("menuPauseSimulator");
                await Pulse();
                await Pulse();
                Assert.True(await MainWindow.Until(() => count.Text == "2"), count.Text);

                var step = simulation.SimulateStepCommand;
                Execute("menuStopSimulator");
                Assert.True(await MainWindow.Until(() => simulation.SimulateStepCommand != step || MainWindow.Messages.Any()));
                Assert.Empty(MainWindow.Messages);
                await Pulse();
                Assert.True(await MainWindow.Until(() => count.Text == "1"), count.Text);
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// The project with the function and the block on its scheme is saved and opened again: the
        /// scheme holds both with their lines, the library both with their pins, and it compiles.
        /// </summary>
        [Fact]
        public void ProjectWithStFunctionAndBlockOnTheScheme_IsSavedAndOpenedAgain()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            using var device = InstallStDevice();
            OnMainWindow(async (form, kernel) =>
            {
                await CounterSchemeAsync(form, kernel);
                // Each line from the port of its start plug to the port of its end plug.
                string Describe(DrawingDocument document) => string.Join("; ", document.ActiveLayer.Nodes.OfType<Connector>()
                    .Select(connector => new[] { connector.StartPlug, connector.EndPlug }.Select(plug => (PortConnection)plug.InwardPort)
                        .Select(port => port.Shape + " " + port.TypePort))
                    .Select(ends => string.Join(">", ends)));
                var saved = Describe(form.GetProjectDocument());
                await form.SerializationPresenter.SaveProject(form.GetProjectDocument(), true);

                await form.OpenProjectFileAsync(file);
                var reopened = form.GetProjectDocument();
                Assert.Equal(saved, Describe(reopened));
                Assert.Contains("Edges1 Output>Reached1 Input", saved);
                Assert.Equal(new[] { ("count", VariableType.UInt), ("enable", VariableType.Bool) },
                    Function(kernel, "Reached").GetInputs().Select(item => (item.Name, item.DataType)));
                Assert.Equal(new[] { "Reached", "Edges" }, form.libraryBrowser.Bands.OfType<NLibraryGroup>()
                    .Where(group => group.Name == "fxST" || group.Name == "fbST").Select(group => group.Document.ChildNodes.OfType<NMaster>().Single().Name));
                await CompileAsync(form, (DrawingView)reopened.GetMainView());
            }, kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new FileDialogs(file)));
        }

        /// <summary>
        /// A function that its project file holds with a password asks for it when it is opened
        /// for editing; opened with it, edited and saved, the project holds it with its password,
        /// which it asks for again when it is opened again.
        /// </summary>
        [Fact]
        public void StFunctionWithAPassword_OpenedEditedAndSaved_KeepsItsPassword()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            var asked = 0;
            using var device = InstallStDevice();
            OnMainWindow(async (form, kernel) =>
            {
                MainWindow.JoinStModule(kernel);
                await MainWindow.NewProjectAsync(kernel, form, StDevice);
                var id = await CreateAsync(form, kernel, "_createStFunctionCommandContext", ReachedSource);
                var functions = kernel.Get<IFunctionRepository>();
                var function = functions.LoadByUniqueId(id);
                function.Apply(new DomainLayer.ST.Events.FunctionChanged(id, function.Name, function.GetInputs(), function.Output,
                    new DomainLayer.ValueObjects.Password("secret")));
                functions.Store(function);
                await form.SerializationPresenter.SaveProject(form.GetProjectDocument(), true);
                await form.OpenProjectFileAsync(file);

                form.Presenter.ShowDocumentByFunctionId(id);
                Assert.Equal(1, asked);
                Type(form, id, ReachedSource.Replace("> 2", "> 3"));
                Assert.True(await MainWindow.Until(() => functions.LoadByUniqueId(id).SourceCode.Contains("> 3")));
                await form.SerializationPresenter.SaveProject(form.GetProjectDocument(), true);
                await form.OpenProjectFileAsync(file);
                form.Presenter.ShowDocumentByFunctionId(id);
                Assert.Equal(2, asked);
            }, kernel =>
            {
                kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new FileDialogs(file));
                kernel.Rebind<IShowCheckPasswordFormService>().ToConstant(new PasswordAnswer(() => asked++));
            });
        }

        /// <summary>
        /// A function of an opened project, edited in its editor, marks the project modified, and
        /// File → Save writes the edit.
        /// </summary>
        [Fact]
        public void StFunctionEdited_MarksTheProjectModified_AndSaveWritesIt()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            using var device = InstallStDevice();
            OnMainWindow(async (form, kernel) =>
            {
                MainWindow.JoinStModule(kernel);
                await MainWindow.NewProjectAsync(kernel, form, StDevice);
                var id = await CreateAsync(form, kernel, "_createStFunctionCommandContext", ReachedSource);
                var functions = kernel.Get<IFunctionRepository>();
                await form.SerializationPresenter.SaveProject(form.GetProjectDocument(), true);
                await form.OpenProjectFileAsync(file);

                form.Presenter.ShowDocumentByFunctionId(id);
                Type(form, id, ReachedSource.Replace("> 2", "> 3"));
                Assert.True(await MainWindow.Until(() => functions.LoadByUniqueId(id).SourceCode.Contains("> 3")));
                Assert.True(form.GetProjectDocument().IsModified);
                await form.SerializationPresenter.SaveProject(form.GetProjectDocument());
                await form.OpenProjectFileAsync(file);
                Assert.Contains("> 3", functions.LoadByUniqueId(id).SourceCode);
            }, kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new FileDialogs(file)));
        }

        private sealed class PasswordAnswer : IShowCheckPasswordFormService
        {
            private readonly Action _asked;
            public PasswordAnswer(Action asked) => _asked = asked;

            public string ShowDialog(IWin32Window parent)
            {
                _asked();
                return "secret";
            }
        }

        /// <summary>
        /// The usages of a function, placed on the scheme and called by another function, found
        /// twice from the library show in one usages panel, which names the scheme and the block.
        /// </summary>
        [Fact]
        public void UsagesOfAStFunction_FoundTwice_ShowInOnePanel()
        {
            using var device = InstallStDevice();
            OnMainWindow(async (form, kernel) =>
            {
                MainWindow.JoinStModule(kernel);
                await MainWindow.NewProjectAsync(kernel, form, StDevice);
                var id = await CreateAsync(form, kernel, "_createStFunctionCommandContext", ReachedSource);
                await CreateAsync(form, kernel, "_createStFunctionCommandContext",
                    "FUNCTION Always : BOOL;\nVAR_INPUT\n    count : UDINT;\nEND_VAR\n    Always := Reached(count, TRUE);\nEND_FUNCTION\n");
                form.DockManager.DocumentManager.ActiveDocument = form.DockManager.DocumentManager.Documents.First();
                MainWindow.Drop<StFunctionElement>(form, (DrawingView)form.GetProjectDocument().GetMainView(), item => item.FunctionUId == id);

                var show = new InfrastructureLayer.Details.ContextCommandFactory(form).CreateShowStFunctionUsagesCommand(() => id);
                show.PerformClick();
                show.PerformClick();
                var panel = Assert.Single(MainWindow.Controls(form).OfType<NDockingPanel>(), item => item.Key == "Usages");
                IEnumerable<string> Rows(IEnumerable<NTreeNode> nodes) => nodes.SelectMany(node => new[] { node.Text }.Concat(Rows(node.Nodes.Cast<NTreeNode>()).Select(row => "  " + row)));
                Assert.Equal(new[] { Properties.Resources.TitleProject, "  Reached1",
                        Properties.Resources.Usages_StFunctions, "  Always[line 5, pos 14]: Always := <b>Reached</b>(count, TRUE);" },
                    Rows(MainWindow.Controls(panel).OfType<NTreeViewEx>().Single().Nodes.Cast<NTreeNode>()));
            });
        }

        /// <summary>
        /// A usage whose block has gone from the scheme, gone to from the usages panel, is told
        /// in the panel's status line.
        /// </summary>
        [Fact]
        public void UsageOfAStFunctionWhoseBlockHasGone_IsToldInTheStatusLine()
        {
            using var device = InstallStDevice();
            OnMainWindow(async (form, kernel) =>
            {
                MainWindow.JoinStModule(kernel);
                await MainWindow.NewProjectAsync(kernel, form, StDevice);
                var id = await CreateAsync(form, kernel, "_createStFunctionCommandContext", ReachedSource);
                form.DockManager.DocumentManager.ActiveDocument = form.DockManager.DocumentManager.Documents.First();
                var element = MainWindow.Drop<StFunctionElement>(form, (DrawingView)form.GetProjectDocument().GetMainView(), item => item.FunctionUId == id);
                new InfrastructureLayer.Details.ContextCommandFactory(form).CreateShowStFunctionUsagesCommand(() => id).PerformClick();
                var panel = MainWindow.Controls(form).OfType<InfrastructureLayer.PresentationLayer.Views.UsagesPanelView>().Single();
                form.GetProjectDocument().ActiveLayer.RemoveChild(element);

                panel.Presenter.DoubleClickByTreeNode(MainWindow.Controls(panel).OfType<NTreeViewEx>().Single().Nodes.Cast<NTreeNode>().Single().Nodes.Cast<NTreeNode>().Single());

                Assert.Equal(Properties.Resources.UsageNotExist, MainWindow.Controls(panel).OfType<Label>().Single().Text);
            });
        }

        /// <summary>
        /// An error of a handler of the ST module's events is shown to the user.
        /// </summary>
        [Fact]
        public void ErrorOfAnStEventHandler_IsShownToTheUser()
        {
            MainWindow.Run(async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                await MainWindow.NewProjectAsync(kernel, form);
                // A block of which the program knows nothing changes its source.
                kernel.Get<IEventAggregator>().Publish(new STContext.Messages.Events.SourceCodeChangedEvent(Guid.NewGuid(), "FUNCTION_BLOCK X\nEND_FUNCTION_BLOCK\n"));
                Assert.True(await MainWindow.Until(() => MainWindow.Messages.Any()));
            });
        }

        /// <summary>
        /// An ST function made in a new project is exported by File → Export to the file that the
        /// dialog answers (its template holds the function, its metadata the function's) and
        /// File → Import brings it into another new project, whose library shows it on its ST tab.
        /// </summary>
        [Fact]
        public void StFunction_ExportedFromTheMainWindow_IsWrittenToItsFileAndImportedIntoAnotherProject()
        {
            var dialogs = new FileDialogs(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".fst"));
            DomainLayer.ST.Function function = null;
            using var device = InstallStDevice();
            MainWindow.Run(rebind: kernel =>
            {
                MainWindow.JoinStModule(kernel);
                kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(dialogs);
                kernel.Rebind<InfrastructureLayer.Adapters.Serialization.IShowOpenFileDialog>().ToConstant(dialogs);
            }, job: async (kernel, form) =>
            {
                var functions = kernel.Get<IFunctionRepository>();
                await MainWindow.NewProjectAsync(kernel, form, StDevice);
                form.Presenter.CreateStFunction();
                Assert.True(await MainWindow.Until(() => functions.LoadAll().Any()));
                function = functions.LoadAll().Single();
                ((Nevron.UI.WinForm.Controls.NCommandContext)typeof(Form1).GetField("menuExportToFile",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form)).Execute(null);
                Assert.True(await MainWindow.Until(() => System.IO.File.Exists(dialogs.FileName) || MainWindow.Messages.Any()));
                Assert.Empty(MainWindow.Messages);

                await MainWindow.NewProjectAsync(kernel, form, StDevice);
                Assert.Empty(functions.LoadAll());
                MainWindow.Messages.Clear();
                ((Nevron.UI.WinForm.Controls.NCommandContext)typeof(Form1).GetField("menuImportMacro",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form)).Execute(null);
                Assert.True(await MainWindow.Until(() => functions.LoadAll().Any() || MainWindow.Messages.Any()));
                Assert.Empty(MainWindow.Messages);
                Assert.Equal(function.Name, functions.LoadAll().Single().Name);
                Assert.Equal(function.Name, form.libraryBrowser.Bands.OfType<NLibraryGroup>().Single(group => group.Name == "fxST")
                    .Document.ChildNodes.OfType<NMaster>().Single().Name);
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
