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
using ProgramRelayFBD.DomainLayer.Factories;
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
        /// The jobs that the window hands to its compilation launcher, as the writing of the program
        /// is handed to it, run on the window's thread: one that waits for the pause after an edit,
        /// and one asked for at once while the one before still runs.
        /// </summary>
        [Fact]
        public void JobsOfTheCompilationLauncherRunOnTheWindowsThread()
        {
            WithNewProject(async (form, kernel) =>
            {
                var window = Thread.CurrentThread;
                Thread delayed = null, next = null;
                await form.Presenter.UpdateProgramWithDelayAsync(_ => Task.FromResult(delayed = Thread.CurrentThread), 50);
                var running = form.Presenter.UpdateProgramWithDelayAsync(_ => Task.Delay(200), 0);
                await form.Presenter.UpdateProgramWithDelayAsync(_ => Task.FromResult(next = Thread.CurrentThread), 0);
                await running;
                Assert.Same(window, delayed);
                Assert.Same(window, next);
            });
        }

        /// <summary>
        /// What the status bar's message panel shows: the last message of the compiler.
        /// </summary>
        private static CompilerErrorData StatusMessage(Form1 form)
            => (CompilerErrorData)form.stripTableLayoutPanel.GetControlFromPosition(0, 0).Tag ?? CompilerErrorData.Empty;

        internal static PortConnection Port(Element element, PortType type, int index = 0)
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
        /// Input I1 into an RS trigger's S, its output into Q1: in the simulation the trigger's
        /// output pin shows its value, 0 and then 1 once I1 has set it.
        /// </summary>
        [Fact]
        public void ABlocksOutputShowsItsValueInTheSimulation()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var trigger = MainWindow.Drop<ElementTriggerRS>(form, view, _ => true);
                var input = document.ActiveLayer.Nodes.OfType<ElementInput>().First();
                document.Connect(Port(input, PortType.Output), Port(trigger, PortType.Input, 1), Connector.Factory);
                document.Connect(Port(trigger, PortType.Output), Port(document.ActiveLayer.Nodes.OfType<ElementOutput>().First(), PortType.Input), Connector.Factory);
                await form.Presenter.SwitchSimulationMode(form);
                await view.RunSimulateStep();
                Assert.True(await MainWindow.Until(() => trigger.OutputValueShapes[0].Visible && trigger.OutputValueShapes[0].Text == "0"));
                input.OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), input));
                await view.RunSimulateStep();
                Assert.True(await MainWindow.Until(() => trigger.OutputValueShapes[0].Text == "1"));
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// AI1 and AI2 through ADD into AO1: the block takes the type of the lines joined to it, and
        /// in the simulation AO1 shows the sum of the values set, 2.75 and -1.5.
        /// </summary>
        [Fact]
        public void AnAdditionOfTheAnalogInputsAddsTheirValues()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var add = MainWindow.Drop<ElementAriphmetic>(form, view, item => item.TypeFB == FB.ADD0);
                var inputs = document.ActiveLayer.Nodes.OfType<ElementInputAnalogue>().ToList();
                var output = document.ActiveLayer.Nodes.OfType<ElementOutputAnalogue>().First();
                document.Connect(Port(inputs[0], PortType.Output), Port(add, PortType.Input, 0), Connector.Factory);
                document.Connect(Port(inputs[1], PortType.Output), Port(add, PortType.Input, 1), Connector.Factory);
                document.Connect(Port(add, PortType.Output), Port(output, PortType.Input), Connector.Factory);
                await form.Presenter.SwitchSimulationMode(form);
                var simulation = view.GetSimulatorService();
                ((BaseVariable)simulation.GetVariable(inputs[0].GetVariableDescriptors().Single())).SetSimulationValue(2.75f);
                ((BaseVariable)simulation.GetVariable(inputs[1].GetVariableDescriptors().Single())).SetSimulationValue(-1.5f);
                await view.RunSimulateStep();
                Assert.Equal(1.25f, BitConverter.ToSingle((byte[])((BaseVariable)simulation.GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator, 0));
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// The blocks that only some devices run are in the library of a PR200 with floating point:
        /// a week clock, a PID block and a not-equal block dropped from it into Q1, AO1 and Q2
        /// compile for it, and the week clock, on from midnight to midnight of today's day of the
        /// week, drives Q1 in the simulation; the PID block, enabled by I1, takes AI1 as its set
        /// point, and its output into AO1 rises from nothing when AI1 rises.
        /// </summary>
        [Fact]
        public void AWeekClockFromTheLibraryOnTodayDrivesQ1()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var clock = Assert.IsType<ElementClockWeek>(SchemeEditorJobsTests.PlaceFromPalette(form, view, "CLOCKWEEK", 300, 100));
                var pid = Assert.IsType<PidElement>(SchemeEditorJobsTests.PlaceFromPalette(form, view, "PID", 300, 200));
                var notEqual = SchemeEditorJobsTests.PlaceFromPalette(form, view, "NE", 300, 300);
                Assert.Equal(FB.NotEqual, notEqual.TypeFB);
                clock.ClockProperty.TimeOn.Date = DateTime.Today;
                clock.ClockProperty.TimeOff.Date = DateTime.Today.AddDays(1);
                var days = (ValueProperty)clock.Property.GetType().GetProperty("Days").GetValue(clock.Property);
                days.Value = DateTime.Today.DayOfWeek == DayOfWeek.Sunday ? ElementClockWeek.Week.Sunday : (ElementClockWeek.Week)(1 << (int)DateTime.Today.DayOfWeek);
                var outputs = document.ActiveLayer.Nodes.OfType<ElementOutput>().ToList();
                var output = outputs[0];
                document.Connect(Port(clock, PortType.Output), Port(output, PortType.Input), Connector.Factory);
                document.Connect(Port(notEqual, PortType.Output), Port(outputs[1], PortType.Input), Connector.Factory);
                var analogOutput = outputs.OfType<ElementOutputAnalogue>().First();
                document.Connect(Port(pid, PortType.Output), Port(analogOutput, PortType.Input), Connector.Factory);
                var input = document.ActiveLayer.Nodes.OfType<ElementInput>().First();
                var analogInput = document.ActiveLayer.Nodes.OfType<ElementInputAnalogue>().First();
                document.Connect(Port(input, PortType.Output), Port(pid, PortType.Input), Connector.Factory);
                document.Connect(Port(analogInput, PortType.Output), Port(pid, PortType.Input, 2), Connector.Factory);
                await form.Presenter.RunCompilerWithCancellation(document.CreateCompiler(view, true), CancellationToken.None);
                Assert.Null(StatusMessage(form).Nodes.FirstOrDefault());

                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator);
                await view.RunSimulateStep();
                Assert.True(((byte[])((BaseVariable)view.GetSimulatorService().GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator).Any(item => item != 0));
                float Power() => BitConverter.ToSingle((byte[])((BaseVariable)view.GetSimulatorService().GetVariable(analogOutput.GetVariableDescriptors().Single())).ValueSimulator, 0);
                Assert.Equal(0f, Power());
                input.OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), input));
                ((BaseVariable)view.GetSimulatorService().GetVariable(analogInput.GetVariableDescriptors().Single())).SetSimulationValue(BitConverter.GetBytes(5f));
                await view.RunSimulateStep();
                Assert.True(Power() > 0f);
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// A clock block into Q1, on from half an hour to three and a half hours after the time of
        /// the simulation's clock, follows the simulated time: a day simulated in steps of an hour,
        /// Q1 is on in three of them; the simulation left and entered again, its clock starts
        /// anew, and Q1 is on in the first hour.
        /// </summary>
        [Fact]
        public void AClockBlockFollowsTheSimulatedTime()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var clock = Assert.IsType<ElementClock>(SchemeEditorJobsTests.PlaceFromPalette(form, view, "CLOCK", 300, 100));
                clock.ClockProperty.TimeOn.Date = view.GetCurrentDateTime().AddHours(0.5);
                clock.ClockProperty.TimeOff.Date = view.GetCurrentDateTime().AddHours(3.5);
                var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                document.Connect(Port(clock, PortType.Output), Port(output, PortType.Input), Connector.Factory);
                bool Q1() => ((byte[])((BaseVariable)view.GetSimulatorService().GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator).Any(item => item != 0);
                await form.Presenter.SwitchSimulationMode(form);
                view.ValueCycleMs = 3600000;
                var on = 0;
                for (var hour = 0; hour < 24; hour++)
                {
                    await view.RunSimulateStep();
                    on += Q1() ? 1 : 0;
                }
                Assert.Equal(3, on);
                await form.Presenter.SwitchSimulationMode(form);
                await form.Presenter.SwitchSimulationMode(form);
                await view.RunSimulateStep();
                Assert.True(Q1());
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// The tool bar of the simulation shows the period of its timer and the cycle, 100 ms, in
        /// the units chosen beside it; a cycle of 2 typed there in seconds makes each step 2 s long.
        /// </summary>
        [Fact]
        public void TheSimulationToolbarShowsTheCycleAndTakesItInTheUnitsChosen()
        {
            WithNewProject(async (form, kernel) =>
            {
                var view = (DrawingView)form.GetProjectDocument().GetMainView();
                await form.Presenter.SwitchSimulationMode(form);
                var combos = form.GetToolbarByName("toolbarSimulator").Commands.OfType<NComboBoxCommand>().ToList();
                Assert.Equal(new object[] { "100", "100", ScaleTimeCycle.Ms }, new[] { combos[0].ControlText, combos[1].ControlText, combos[3].HostedComboBox.SelectedItem });
                combos[3].HostedComboBox.SelectedItem = ScaleTimeCycle.Sec;
                combos[1].ControlText = "2";
                combos[1].PerformClick();
                var before = view.CurrentTime;
                await view.RunSimulateStep();
                Assert.Equal(TimeSpan.FromSeconds(2), view.CurrentTime - before);
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// I1 through a NOT into Q1: the program written to the relay holds one NOT, and in the
        /// simulation Q1 is on while I1 is off and goes off when I1 is clicked on.
        /// </summary>
        [Fact]
        public void NotInvertsItsInputInTheProgramAndInTheSimulation()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var not = MainWindow.Drop<ElementLogic>(form, view, item => item.TypeFB == FB.NOT);
                var input = document.ActiveLayer.Nodes.OfType<ElementInput>().First();
                var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                document.Connect(Port(input, PortType.Output), Port(not, PortType.Input), Connector.Factory);
                document.Connect(Port(not, PortType.Output), Port(output, PortType.Input), Connector.Factory);

                var program = (await view.CreateUserPrograms(CancellationToken.None)).Program;
                var opcode = BitConverter.GetBytes((int)FB.NOT).Take(program.Generator.DeviceDescription.Architecture.InstructionSize).Select(item => (int)item);
                var code = program.GetCode();
                Assert.Single(Enumerable.Range(0, code.Count), i => code.Skip(i).Take(opcode.Count()).SequenceEqual(opcode));

                await form.Presenter.SwitchSimulationMode(form);
                bool Q1() => ((byte[])((BaseVariable)view.GetSimulatorService().GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator).Any(item => item != 0);
                await view.RunSimulateStep();
                Assert.True(Q1());
                input.OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), input));
                await view.RunSimulateStep();
                Assert.False(Q1());
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// The analog input AI1 shows its value from the start of the simulation, 0, and then the
        /// value set, with no message in the status bar.
        /// </summary>
        [Fact]
        public void AnAnalogInputShowsItsValueInTheSimulation()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var input = document.ActiveLayer.Nodes.OfType<ElementInputAnalogue>().First();
                document.Connect(Port(input, PortType.Output), Port(document.ActiveLayer.Nodes.OfType<ElementOutputAnalogue>().First(), PortType.Input), Connector.Factory);
                await form.Presenter.SwitchSimulationMode(form);
                await view.RunSimulateStep();
                Assert.True(await MainWindow.Until(() => input.OutputValueShapes[0].Text == "0"));
                ((BaseVariable)view.GetSimulatorService().GetVariable(input.GetVariableDescriptors().Single())).SetSimulationValue(12.5f);
                await view.RunSimulateStep();
                Assert.True(await MainWindow.Until(() => input.OutputValueShapes[0].Text == 12.5f.ToString()));
                Assert.DoesNotContain(nameof(ArgumentException), StatusMessage(form).Message);
                await form.Presenter.SwitchSimulationMode(form);
            });
        }

        /// <summary>
        /// Input I1 into a block that writes a variable of the scheme alone (kept over no restart),
        /// dropped from the variables list onto I1's pin, which joins it to the pin by one line, and
        /// a block that reads it into output Q1, dropped beside: in the simulation, entered twice,
        /// Q1 follows I1.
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
                var pin = view.SceneToDevice.TransformPoint(Port(input, PortType.Output).Location);
                Cursor.Position = view.PointToScreen(new System.Drawing.Point((int)pin.X, (int)pin.Y));
                Drop(0);
                Assert.Single(Port(input, PortType.Output).GetConnectors());
                Cursor.Position = view.PointToScreen(new System.Drawing.Point((int)pin.X + 300, (int)pin.Y));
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
        /// A block that reads a variable of the scheme alone that no block writes, into output Q1:
        /// the simulation starts, and Q1 shows the variable's value from the table.
        /// </summary>
        [Fact]
        public void VariableThatNoBlockWritesIsReadWithItsValueFromTheTable()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var alarm = new VariableInfo(VariableType.Boolean) { NameVariable = "Alarm", OwnerUniqueId = document.UniqueId };
                alarm.DefaultValue.Value = true;
                document.ManagerInfoVariables.Add(alarm);
                var reader = VariableElementFactory.Instance.CreateVariableElement(alarm, false, new NPointF(100, 100));
                document.ActiveLayer.AddChild(reader);
                var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                document.Connect(Port(reader, PortType.Output), Port(output, PortType.Input), Connector.Factory);

                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator);
                await view.RunSimulateStep();
                Assert.Contains(((byte[])((BaseVariable)view.GetSimulatorService().GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator), item => item != 0);
            });
        }

        /// <summary>
        /// REAL variables X = 12.5 and Y = 2.25 of the scheme, X dragged from the variables list
        /// and Y chosen for a reading block placed from the tool bar, into ADD and on into AO1: Y's
        /// block shows its name, as a writing block given Z does, and AO1 shows 14.75.
        /// </summary>
        [Fact]
        public void RealVariablesReadIntoAnAdditionAddTheirValues()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                VariableInfo Real(string name, float value)
                {
                    var variable = new VariableInfo(VariableType.Float32) { NameVariable = name, OwnerUniqueId = document.UniqueId };
                    variable.DefaultValue.Value = value;
                    document.ManagerInfoVariables.Add(variable);
                    return variable;
                }
                var x = Real("X", 12.5f);
                var y = Real("Y", 2.25f);
                var args = new DragEventArgs(new DataObject(new NTreeNode { Tag = x }), 0, 0, 0, DragDropEffects.Move, DragDropEffects.None);
                var tool = view.Controller.Tools.OfType<NMyDragDropTargetTool>().Single();
                Assert.True(tool.ProcessDragEnter(args) && tool.ProcessDragOver(args) && tool.ProcessDragDrop(args));
                var readerX = view.Selection.Nodes.OfType<ElementVariable>().Single();
                await CommandsJobsTests.Press(form, "nCommand46");
                CommandsJobsTests.Place(view, new NPointF(150, 150));
                var readerY = document.ActiveLayer.Nodes.OfType<ElementVariable>().Single(item => item != readerX);
                ((ElementVariable.PropertyElementVar)readerY.Property).VariableDescriptor = y;
                Assert.Equal("Y", readerY.Title);
                await CommandsJobsTests.Press(form, "nCommand45");
                CommandsJobsTests.Place(view, new NPointF(150, 200));
                var writer = document.ActiveLayer.Nodes.OfType<ElementVarSTORE>().Single();
                ((ElementVarSTORE.PropertyElementSTORE)writer.Property).VariableDescriptor = Real("Z", 0);
                Assert.Equal("Z", writer.Title);

                var add = MainWindow.Drop<ElementAriphmetic>(form, view, item => item.TypeFB == FB.ADD0);
                var output = document.ActiveLayer.Nodes.OfType<ElementOutputAnalogue>().First();
                document.Connect(Port(readerX, PortType.Output), Port(add, PortType.Input, 0), Connector.Factory);
                document.Connect(Port(readerY, PortType.Output), Port(add, PortType.Input, 1), Connector.Factory);
                document.Connect(Port(add, PortType.Output), Port(output, PortType.Input), Connector.Factory);
                await form.Presenter.SwitchSimulationMode(form);
                await view.RunSimulateStep();
                Assert.Equal(14.75f, BitConverter.ToSingle((byte[])((BaseVariable)view.GetSimulatorService().GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator, 0));
                await form.Presenter.SwitchSimulationMode(form);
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

        /// <summary>
        /// An input clicked in the simulation leaves the project as modified as it was.
        /// </summary>
        [Fact]
        public void AnInputClickedInTheSimulationLeavesTheProjectUnmodified()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var input = document.ActiveLayer.Nodes.OfType<ElementInput>().First();
                document.Connect(Port(input, PortType.Output), Port(document.ActiveLayer.Nodes.OfType<ElementOutput>().First(), PortType.Input), Connector.Factory);
                document.IsModified = false;
                await form.Presenter.SwitchSimulationMode(form);
                input.OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), input));
                Assert.False(document.IsModified);
            });
        }

        /// <summary>
        /// A timer pressed and dragged 100 px in the simulation stays where it was, and the project
        /// stays unmodified after the simulation.
        /// </summary>
        [Fact]
        public void ABlockDraggedInTheSimulationStaysPut()
        {
            WithNewProject(async (form, kernel) =>
            {
                var document = form.GetProjectDocument();
                var view = (DrawingView)document.GetMainView();
                var timer = MainWindow.Drop<ElementTimerTON>(form, view, _ => true);
                var bounds = timer.Bounds;
                document.IsModified = false;
                await form.Presenter.SwitchSimulationMode(form);
                var start = view.SceneToDevice.TransformPoint(bounds.Center);
                SchemeEditorJobsTests.Invoke(view, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, (int)start.X, (int)start.Y, 0));
                SchemeEditorJobsTests.Invoke(view, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, (int)start.X + 100, (int)start.Y, 0));
                SchemeEditorJobsTests.Invoke(view, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, (int)start.X + 100, (int)start.Y, 0));
                await form.Presenter.SwitchSimulationMode(form);
                Assert.Equal(bounds, timer.Bounds);
                Assert.False(document.IsModified);
            });
        }
    }
}
