using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommandProcessor;
using Jalmenex.ProgrammableRelay;
using Jalmenex.STEditor.Infrastructure.Adapters;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Ninject;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.PresentationLayer;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class SimulationJobsTests
    {
        /// <summary>
        /// Runs the job on the main window that the kernel of Program.Main makes, once it has made
        /// a new project for pr200.24.5.
        /// </summary>
        private static void WithNewProject(Func<Form1, IKernel, Task> job)
        {
            MainWindow.Run(async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                await MainWindow.NewProjectAsync(kernel, form);
                await job(form, kernel);
            });
        }

        /// <summary>
        /// What the status bar's message panel shows: the last message of the compiler.
        /// </summary>
        private static CompilerErrorData StatusMessage(Form1 form)
            => (CompilerErrorData)form.stripTableLayoutPanel.GetControlFromPosition(0, 0).Tag ?? CompilerErrorData.Empty;

        private static PortConnection Port(Element element, PortType type, int index = 0)
            => element.PortConnections.Where(port => port.TypePort == type).ElementAt(index);

        /// <summary>
        /// Input I1 through an AND with I2 into an on-delay timer of 1 s that drives output Q1:
        /// compiled with no error, then simulated: Q1 comes on a second after both inputs are set.
        /// </summary>
        [Fact]
        public void SchemeWithAnInputAndATimerIsCompiledAndItsOutputFollowsTheInputAfterTheDelay()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var and = MainWindow.Drop<ElementLogic>(form, view, item => item.TypeFB == FB.AND);
                var timer = MainWindow.Drop<ElementTimerTON>(form, view, _ => true);
                var inputs = document.ActiveLayer.Nodes.OfType<ElementInput>().Take(2).ToArray();
                var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                document.Connect(Port(inputs[0], PortType.Output), Port(and, PortType.Input, 0), Connector.Factory);
                document.Connect(Port(inputs[1], PortType.Output), Port(and, PortType.Input, 1), Connector.Factory);
                document.Connect(Port(and, PortType.Output), Port(timer, PortType.Input), Connector.Factory);
                document.Connect(Port(timer, PortType.Output), Port(output, PortType.Input), Connector.Factory);

                var compiler = document.CreateCompiler(view, true);
                Jalmenex.Compiling.ProgramItem compiled = null;
                compiler.CompletedAnalysis += (_, item) => compiled = item;
                await form.Presenter.RunCompilerWithCancellation(compiler, CancellationToken.None);
                Assert.NotEqual(0, compiled.Program.CurrentInstructionCount);
                Assert.Null(StatusMessage(form).Nodes.FirstOrDefault());

                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator);
                foreach (var input in inputs)
                {
                    input.OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), input));
                }
                var simulation = view.GetSimulatorService();
                bool Q1() => ((byte[])((BaseVariable)simulation.GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator).Any(item => item != 0);
                await view.RunSimulateStep();
                Assert.False(Q1());
                while (view.CurrentTime < TimeSpan.FromMilliseconds(900))
                {
                    await view.RunSimulateStep();
                }
                Assert.False(Q1());
                while (view.CurrentTime <= TimeSpan.FromMilliseconds(1100))
                {
                    await view.RunSimulateStep();
                }
                Assert.True(Q1());

                await form.Presenter.SwitchSimulationMode(form);
                Assert.False(view.IsEnabledSimulator);
            });
        }

        /// <summary>
        /// Input I1 into a block that writes a variable of the scheme alone (kept over no restart),
        /// and a block that reads it into output Q1, both dropped from the variables list: in the
        /// simulation, entered twice, Q1 follows I1.
        /// </summary>
        [Fact]
        public void VariableWrittenFromAnInputAndReadIntoAnOutputCarriesTheInputInTheSimulation()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var pump = new VariableInfo(VariableType.Boolean) { NameVariable = "Pump", OwnerUniqueId = document.UniqueId };
                document.ManagerInfoVariables.Add(pump);
                var tool = view.Controller.Tools.OfType<NMyDragDropTargetTool>().Single();
                Element Drop(int keyState)
                {
                    var args = new DragEventArgs(new DataObject(new NTreeNode { Tag = pump }), keyState, 0, 0, DragDropEffects.Move, DragDropEffects.None);
                    Assert.True(tool.ProcessDragEnter(args) && tool.ProcessDragOver(args) && tool.ProcessDragDrop(args));
                    return view.Selection.Nodes.OfType<Element>().Single();
                }
                var input = document.ActiveLayer.Nodes.OfType<ElementInput>().First();
                var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                document.Connect(Port(input, PortType.Output), Port(Drop(DragDropVariableReferenceService.ShiftKey), PortType.Input), Connector.Factory);
                document.Connect(Port(Drop(0), PortType.Output), Port(output, PortType.Input), Connector.Factory);

                for (var run = 0; run < 2; run++)
                {
                    await form.Presenter.SwitchSimulationMode(form);
                    Assert.True(view.IsEnabledSimulator);
                    bool Q1() => ((byte[])((BaseVariable)view.GetSimulatorService().GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator).Any(item => item != 0);
                    await view.RunSimulateStep();
                    Assert.False(Q1());
                    input.OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), input));
                    await view.RunSimulateStep();
                    Assert.True(Q1());
                    await form.Presenter.SwitchSimulationMode(form);
                }
            });
        }

        /// <summary>
        /// A line left with one end on no block (its start dragged off input I3) stops the
        /// compilation of the simulation: a message tells of the critical error, the line is
        /// gone and the scheme stays in editing; then the simulation starts.
        /// </summary>
        [Fact]
        public void LineLeftUnconnectedIsReportedAndTheSchemeSimulatesOnceItIsGone()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var input = document.ActiveLayer.Nodes.OfType<ElementInput>().ElementAt(2);
                var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().ElementAt(1);
                var line = document.Connect(Port(input, PortType.Output), Port(output, PortType.Input), Connector.Factory);
                line.StartPlug.Disconnect();
                await form.Presenter.SwitchSimulationMode(form);

                // The message box that asks to mend the critical errors first was shown.
                Assert.NotEmpty(MainWindow.Messages);

                Assert.False(view.IsEnabledSimulator);
                Assert.Null(line.ParentNode);

                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator);
            });
        }

        /// <summary>
        /// The scheme is compiled again once the window has left the simulation for editing; a
        /// project not modified is not modified by entering and leaving the simulation.
        /// </summary>
        [Fact]
        public void LeavingTheSimulationCompilesTheScheme()
        {
            WithNewProject(async (form, kernel) =>
            {
                var view = (DrawingView)form.GetProjectDocument().GetMainView();
                // As a save leaves it.
                view.Document.IsModified = false;
                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator);
                Assert.False(view.Document.IsModified);
                var compiled = 0;
                using (DomainTemplates.DomainEvents.RegisterHandler<DomainLayer.Events.MemorySizeUsedChangedEvent>(_ => compiled++))
                {
                    await form.Presenter.SwitchSimulationMode(form);
                    Assert.False(view.IsEnabledSimulator);
                    Assert.True(await MainWindow.Until(() => compiled > 0));
                    Assert.False(view.Document.IsModified);
                }
            });
        }
    }
}
