using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Controls;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.STEditor.Editor;
using Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels;
using Jalmenex.STEditor.Infrastructure.Adapters;
using Nevron.UI.WinForm.Controls;
using Ninject;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.PresentationLayer;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// The editor of an ST function, opened on its tab when the function is made, for a device
    /// whose description allows ST (from a device packet: no description that the program ships
    /// allows it).
    /// </summary>
    public class StEditorJobsTests
    {
        /// <summary>
        /// Runs the job on a new project of the device, with a new function open in its editor.
        /// </summary>
        private static void WithFunctionInItsEditor(Func<Form1, IKernel, Guid, EditorView, Task> job)
        {
            var family = new ContainersVer2System { BaseDirectory = "relay-st", UtilsPacketVersion = "1.0.2" };
            using (MainWindow.InstallPacket(new DeviceDescription { Name = "RELAY-ST", Dev = "relay-st", StSupported = true, CodePage = 1251,
                       MasterModbus = new MasterModbusDescription(), DeviceFamily = family }))
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    MainWindow.JoinStModule(kernel);
                    var functions = kernel.Get<IFunctionRepository>();
                    await MainWindow.NewProjectAsync(kernel, form, "relay-st");
                    form.Presenter.CreateStFunction();
                    Assert.True(await MainWindow.Until(() => functions.LoadAll().Any()));
                    var id = functions.LoadAll().Single().UniqueId;
                    var tab = form.Presenter.GetTabByCalledProgramElementId(id);
                    await job(form, kernel, id, (EditorView)((EditorAdapter)tab.Client).Child);
                });
            }
        }

        private static TextBox Source(EditorView editor) => ((DockPanel)editor.Content).Children.OfType<TextBox>().Single();

        private static string StatusMessage(Form1 form) =>
            ((CompilerErrorData)form.stripTableLayoutPanel.GetControlFromPosition(0, 0).Tag)?.Message ?? string.Empty;

        private static bool IsSimulated(Form1 form) => ((DrawingView)form.GetProjectDocument().GetMainView()).IsEnabledSimulator;

        /// <summary>
        /// A read of a variable that nothing declares, typed in the editor: the compile that follows
        /// an edit shows the function, the line and the column in the status bar, and switching the
        /// simulation on tells them in a message, selects the name in the editor and leaves the
        /// project in editing.
        /// </summary>
        [Fact]
        public void SourceWithAnError_IsReportedWithItsLineAndColumnAndTheSimulationDoesNotStart()
        {
            WithFunctionInItsEditor(async (form, kernel, id, editor) =>
            {
                var source = Source(editor);
                source.Text = "FUNCTION Function1 : BOOL;\nVAR_INPUT\n  Input1 : BOOL;\nEND_VAR\n  Function1 := Input1 AND ready;\nEND_FUNCTION\n";
                form.SetNeedUpdateProgramImmediately();
                Assert.True(await MainWindow.Until(() => StatusMessage(form).Contains("Function1 (5, 27)")));
                await form.Presenter.SwitchSimulationMode(form);

                Assert.Contains("Function1 (5, 27)", MainWindow.Messages.Single());
                Assert.Contains("Function1 (5, 27)", StatusMessage(form));
                Assert.Equal("ready", source.Text.Substring(source.SelectionStart, source.SelectionLength));
                Assert.IsType<DefaultMainFormState>(form.Presenter.MainFormState);
                Assert.False(IsSimulated(form));
            });
        }

        /// <summary>
        /// An input of a type that the language has not (INT), typed in the editor, is reported
        /// at its declaration with the line and the column, also by the switch to the simulation,
        /// whose message is the only one shown.
        /// </summary>
        [Fact]
        public void InputOfATypeThatTheLanguageHasNot_IsReportedAtItsDeclaration()
        {
            WithFunctionInItsEditor(async (form, kernel, id, editor) =>
            {
                Source(editor).Text = "FUNCTION Function1 : BOOL;\nVAR_INPUT\n  Input1 : INT;\nEND_VAR\n  Function1 := TRUE;\nEND_FUNCTION\n";
                form.SetNeedUpdateProgramImmediately();
                Assert.True(await MainWindow.Until(() => StatusMessage(form).Contains("Function1 (3, 12)")));
                await form.Presenter.SwitchSimulationMode(form);
                Assert.Contains("Function1 (3, 12)", MainWindow.Messages.Single());
            });
        }

        /// <summary>
        /// What is typed in the editor of a function is its source when the program compiles: the
        /// project's function keeps it and the ST module runs it.
        /// </summary>
        [Fact]
        public void TypedSource_IsSavedIntoTheFunctionThatTheCompileUses()
        {
            WithFunctionInItsEditor(async (form, kernel, id, editor) =>
            {
                const string typed = "FUNCTION Function1 : BOOL;\nVAR_INPUT\n  Input1 : BOOL;\nEND_VAR\n  Function1 := NOT Input1;\nEND_FUNCTION\n";
                Source(editor).Text = typed;
                form.SetNeedUpdateProgramImmediately();

                Assert.True(await MainWindow.Until(() => kernel.Get<IFunctionRepository>().LoadByUniqueId(id).SourceCode == typed));
                var result = kernel.Get<StContextProcessorProxy>("StContext").Handle(new SimulateFunctionCommand(id, new byte[8], 0, DateTime.Now));
                Assert.Equal(new byte[] { 1, 0, 0, 0 }, Assert.IsType<SimulateFunctionResult>(result).Stack);
            });
        }

        /// <summary>
        /// In the simulation the editor of a function lists its input and result; with the input
        /// set, a step of the simulator on the editor's tab runs the function alone and shows its
        /// result.
        /// </summary>
        [Fact]
        public void Function_IsSteppedInItsEditor()
        {
            WithFunctionInItsEditor(async (form, kernel, id, editor) =>
            {
                await form.Presenter.SwitchSimulationMode(form);
                var variables = ((DockPanel)editor.Content).Children.OfType<ItemsControl>().Single().ItemsSource.Cast<BooleanVariableViewModel>().ToArray();
                var result = variables.Single(variable => variable.VariableUniqueAttribute == "Function1");
                variables.Single(variable => variable.VariableUniqueAttribute == "Input1").UserValue = true;
                Assert.Equal("FALSE", result.DisplayedValue);

                form.DockManager.DocumentManager.ActiveDocument = form.Presenter.GetTabByCalledProgramElementId(id);
                // The simulator's commands follow the active tab when the window idles.
                var step = (NCommandContext)typeof(Form1).GetField("menuStepSimulator", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                Assert.True(await MainWindow.Until(step.GetEnabled));
                step.Execute(null);
                Assert.True(await MainWindow.Until(() => result.DisplayedValue == "TRUE"));
            });
        }
    }
}
