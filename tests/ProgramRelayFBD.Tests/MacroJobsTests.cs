using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Ninject;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.PresentationLayer;
using Xunit;
using static ProgramRelayFBD.Tests.SchemeEditorJobsTests;

namespace ProgramRelayFBD.Tests
{
    public class MacroJobsTests
    {
        /// <summary>
        /// An AND and an OR selected on the scheme become a macro through the context menu: the
        /// scheme holds its block in their place and the macro tab offers it, from where it is
        /// placed again and opened.
        /// </summary>
        [Fact]
        public void AMacroMadeFromTwoElementsIsPlacedAgainAndOpened()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                var and = PlaceFromPalette(form, view, Properties.Resources.String10, 300, 100);
                var macro = await MakeMacroAsync(form, view, and, PlaceFromPalette(form, view, Properties.Resources.String11, 300, 250));
                Assert.Empty(MainWindow.Messages);
                Assert.DoesNotContain(and, document.ActiveLayer.Nodes.OfType<Element>());
                var template = form.LibraryPresenter.GetMacroInstance(macro.UniqueIdMacro);
                Assert.Equal(new[] { "AND", "OR" }, template.ActiveLayer.Nodes.OfType<ElementLogic>().Select(item => item.Title).OrderBy(item => item));

                var placed = PlaceFromPalette(form, view, macro.Title, 500, 400);
                Assert.Equal(macro.UniqueIdMacro, Assert.IsType<ElementMacro>(placed).UniqueIdMacro);
                Assert.Equal(2, document.ActiveLayer.Nodes.OfType<ElementMacro>().Count());

                form.OnEditMacro(new[] { (ElementMacro)placed });
                Assert.True(await MainWindow.Until(() => form.GetActiveView()?.Document is Macro));
                Assert.Equal(macro.UniqueIdMacro, ((Macro)form.GetActiveView().Document).UniqueId);
                Assert.Equal(2, ((Macro)form.GetActiveView().Document).ActiveLayer.Nodes.OfType<ElementLogic>().Count());
            });
        }

        /// <summary>
        /// A macro exported to a template file from its open tab is imported into a new project
        /// through File → Import, joins its library and is placed from there.
        /// </summary>
        [Fact]
        public void AMacroTemplateSavedToAFileIsLoadedIntoAnotherProject()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tple");
            MainWindow.Run(rebind: kernel =>
            {
                kernel.Rebind<IShowSaveFileDialog>().ToConstant(new FileDialogAnswer(file));
                kernel.Rebind<IShowOpenFileDialog>().ToConstant(new FileDialogAnswer(file));
            }, job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var macro = await MakeMacroAsync(form, view, PlaceFromPalette(form, view, Properties.Resources.String10, 300, 100),
                    PlaceFromPalette(form, view, Properties.Resources.String11, 300, 250));
                form.OnEditMacro(new[] { macro });
                Assert.True(await MainWindow.Until(() => form.GetActiveView()?.Document is Macro));
                await Click(form, "menuExportToFile");
                Assert.True(await MainWindow.Until(() => File.Exists(file)));

                view = await NewProjectAsync(kernel, form);
                Assert.Empty(view.Document.ActiveLayer.Nodes.OfType<ElementMacro>());
                await Click(form, "menuImportMacro");
                Assert.True(await MainWindow.Until(() => form.LibraryPresenter.GetMacroInstance(macro.UniqueIdMacro) != null));
                Assert.Equal(2, form.LibraryPresenter.GetMacroInstance(macro.UniqueIdMacro).ActiveLayer.Nodes.OfType<ElementLogic>().Count());
                var placed = PlaceFromPalette(form, view, macro.Title, 300, 100);
                Assert.Equal(macro.UniqueIdMacro, Assert.IsType<ElementMacro>(placed).UniqueIdMacro);
            });
        }

        /// <summary>
        /// The library panel offers the standard blocks and the user's own macros: a macro the user
        /// writes in a tab of its own (File → New macro) and saves joins the macro tab of the
        /// project, from where it is placed on the scheme beside a standard timer.
        /// </summary>
        [Fact]
        public void ALibraryComponentIsAddedToTheScheme()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                Assert.Equal(new[] { "Function", "FunctionBlock", "Macroes" }, form.libraryBrowser.Bands.OfType<NLibraryGroup>().Select(band => band.Name));
                var timer = PlaceFromPalette(form, view, "TON", 300, 100);

                await Click(form, "menuNewMacro");
                var editor = (DrawingView)form.GetActiveView();
                var macro = Assert.IsType<Macro>(editor.Document);
                PlaceFromPalette(form, editor, Properties.Resources.String10, 300, 100);
                await Click(form, "menuSaveMacro");
                Assert.True(await MainWindow.Until(() => !macro.IsModified));

                form.DockManager.DocumentManager.ActiveDocument = form.DockManager.DocumentManager.Documents.Cast<NUIDocument>().First(tab => InfrastructureLayer.Adapters.FormPresenter.GetMainView(tab)?.Document == view.Document);
                var placed = PlaceFromPalette(form, view, macro.DocumentName, 300, 250);
                Assert.Equal(macro.UniqueId, Assert.IsType<ElementMacro>(placed).UniqueIdMacro);
                Assert.Contains(timer, view.Document.ActiveLayer.Nodes.OfType<Element>());
            });
        }

        /// <summary>
        /// A new macro (File → New macro) is not saved yet: its tab shows it modified until it is saved.
        /// </summary>
        [Fact]
        public void ANewMacroIsMarkedModifiedOnItsTabTillItIsSaved()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                await NewProjectAsync(kernel, form);
                await Click(form, "menuNewMacro");
                var macro = Assert.IsType<Macro>(form.GetActiveView().Document);
                Func<string> tab = () => form.DockManager.DocumentManager.ActiveDocument.Text;
                Assert.Equal(macro.Title + "*", tab());
                await Click(form, "menuSaveMacro");
                Assert.True(await MainWindow.Until(() => tab() == macro.Title));
            });
        }

        /// <summary>
        /// A macro block double-clicked on the scheme opens its macro in a tab of its own.
        /// </summary>
        [Fact]
        public void AMacroIsOpenedByADoubleClick()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var macro = await MakeMacroAsync(form, view, PlaceFromPalette(form, view, Properties.Resources.String10, 300, 100),
                    PlaceFromPalette(form, view, Properties.Resources.String11, 300, 250));
                var point = view.SceneToDevice.TransformPoint(macro.Bounds.Center);
                for (var clicks = 1; clicks <= 2; clicks++)
                {
                    Invoke(view, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, clicks, (int)point.X, (int)point.Y, 0));
                    Invoke(view, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, clicks, (int)point.X, (int)point.Y, 0));
                }
                Assert.True(await MainWindow.Until(() => form.GetActiveView()?.Document is Macro));
                Assert.Equal(macro.UniqueIdMacro, ((Macro)form.GetActiveView().Document).UniqueId);
                Assert.Empty(MainWindow.Messages);
            });
        }

        /// <summary>
        /// A macro that has a password asks for it when it is opened: a wrong one is refused with
        /// its message, Cancel opens nothing, and the right one opens the macro in its tab.
        /// </summary>
        [Fact]
        public void AMacroWithAPasswordOpensOnlyWithIt()
        {
            var answers = new System.Collections.Generic.Queue<string>(new[] { "wrong", null, "secret" });
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var macro = await MakeMacroAsync(form, view, PlaceFromPalette(form, view, Properties.Resources.String10, 300, 100),
                    PlaceFromPalette(form, view, Properties.Resources.String11, 300, 250));
                var repository = kernel.Get<DomainLayer.IDrawingDocumentRepository>();
                var stored = await repository.LoadMacroByUniqueId(macro.UniqueIdMacro);
                stored.Password = "secret";
                await repository.Store(stored);

                form.OnEditMacro(new[] { macro });
                Assert.True(await MainWindow.Until(() => MainWindow.Messages.Any(item => item.Contains(Properties.Resources.String358))));
                form.OnEditMacro(new[] { macro });
                Assert.True(await MainWindow.Until(() => answers.Count == 1));
                Assert.IsNotType<Macro>(form.GetActiveView().Document);
                form.OnEditMacro(new[] { macro });
                Assert.True(await MainWindow.Until(() => form.GetActiveView()?.Document is Macro));
                Assert.Equal(macro.UniqueIdMacro, ((Macro)form.GetActiveView().Document).UniqueId);
                Assert.Empty(answers);
                Assert.Single(MainWindow.Messages);
            }, onDialog: dialog =>
            {
                if (dialog is not ChangeValueForm || dialog.DialogResult != DialogResult.None)
                    return dialog is ChangeValueForm;
                var answer = answers.Count == 0 ? null : answers.Dequeue();
                DeviceSettingsJobsTests.Find(dialog, "textValue").Text = answer;
                ((Button)DeviceSettingsJobsTests.Find(dialog, answer == null ? "nButton1" : "nButton2")).PerformClick();
                return true;
            });
        }

        /// <summary>
        /// An AND into an OR whose output is wired to output Q1 become a macro: the line that left
        /// the selection runs from the macro's output to Q1.
        /// </summary>
        [Fact]
        public void AMacroIsMadeFromASelectionThatALineLeaves()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                var and = PlaceFromPalette(form, view, Properties.Resources.String10, 300, 100);
                var or = PlaceFromPalette(form, view, Properties.Resources.String11, 300, 250);
                var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                document.Connect(and.PortConnections.First(port => port.TypePort == PortType.Output),
                    or.PortConnections.First(port => port.TypePort == PortType.Input), Connector.Factory);
                document.Connect(or.PortConnections.First(port => port.TypePort == PortType.Output),
                    output.PortConnections.First(port => port.TypePort == PortType.Input), Connector.Factory);

                var macro = await MakeMacroAsync(form, view, and, or);
                Assert.Empty(MainWindow.Messages);
                var line = document.ActiveLayer.Nodes.OfType<Connector>().Single();
                Assert.Same(macro, line.StartPlug.InwardPort.Shape);
                Assert.Same(output, line.EndPlug.InwardPort.Shape);
            });
        }

        /// <summary>
        /// An AND joined to a timer become a macro: the macro holds both with their line, and
        /// the scheme keeps neither.
        /// </summary>
        [Fact]
        public void AMacroMadeFromAnAndAndATimerHoldsBoth()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var and = PlaceFromPalette(form, view, Properties.Resources.String10, 300, 100);
                var timer = PlaceFromPalette(form, view, "TON", 300, 250);
                ((DrawingDocument)view.Document).Connect(and.PortConnections.First(port => port.TypePort == PortType.Output),
                    timer.PortConnections.First(port => port.TypePort == PortType.Input), Connector.Factory);

                var macro = await MakeMacroAsync(form, view, and, timer);
                Assert.DoesNotContain(timer, view.Document.ActiveLayer.Nodes.OfType<Element>());
                var template = form.LibraryPresenter.GetMacroInstance(macro.UniqueIdMacro);
                var line = template.ActiveLayer.Nodes.OfType<Connector>().Single(item => item.EndPlug.InwardPort.Shape is ElementTimerTON);
                Assert.IsType<ElementLogic>(line.StartPlug.InwardPort.Shape);
            });
        }

        /// <summary>
        /// I1 and I2 into an AND into a timer of 1 s into Q1, the AND made a macro: the macro's
        /// output takes the AND's logical type, and the project saved and opened again simulates
        /// with Q1 on a second after I1 and I2.
        /// </summary>
        [Fact]
        public void ASchemeWithAMacroSavedAndOpenedSimulatesAsBefore()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".owle");
            MainWindow.Run(rebind: kernel => kernel.Rebind<IShowSaveFileDialog>().ToConstant(new FileDialogAnswer(file)), job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                var and = PlaceFromPalette(form, view, Properties.Resources.String10, 300, 100);
                var timer = PlaceFromPalette(form, view, "TON", 300, 250);
                PortConnection Port(Element element, PortType type, int index = 0) => element.PortConnections.Where(port => port.TypePort == type).ElementAt(index);
                var inputs = document.ActiveLayer.Nodes.OfType<ElementInput>().ToArray();
                document.Connect(Port(inputs[0], PortType.Output), Port(and, PortType.Input, 0), Connector.Factory);
                document.Connect(Port(inputs[1], PortType.Output), Port(and, PortType.Input, 1), Connector.Factory);
                document.Connect(Port(and, PortType.Output), Port(timer, PortType.Input), Connector.Factory);
                document.Connect(Port(timer, PortType.Output), Port(document.ActiveLayer.Nodes.OfType<ElementOutput>().First(), PortType.Input), Connector.Factory);
                var macro = await MakeMacroAsync(form, view, and);
                Assert.Equal(Jalmenex.ProgrammableRelay.VariableType.BOOL, Port(macro, PortType.Output).TypeLine.DataType);
                await form.SerializationPresenter.SaveProject(document, true);

                await form.OpenProjectFileAsync(file);
                document = form.GetProjectDocument();
                view = (DrawingView)document.GetMainView();
                await form.Presenter.SwitchSimulationMode(form);
                Assert.True(view.IsEnabledSimulator, string.Join("; ", MainWindow.Messages));
                foreach (var input in document.ActiveLayer.Nodes.OfType<ElementInput>().Take(2))
                    input.OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new Nevron.GraphicsCore.NPointF(), input));
                var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
                bool Q1() => ((byte[])((Jalmenex.ProgrammableRelay.BaseVariable)view.GetSimulatorService().GetVariable(output.GetVariableDescriptors().Single())).ValueSimulator).Any(item => item != 0);
                while (view.CurrentTime < TimeSpan.FromMilliseconds(900))
                    await view.RunSimulateStep();
                Assert.False(Q1());
                while (view.CurrentTime <= TimeSpan.FromMilliseconds(1100))
                    await view.RunSimulateStep();
                Assert.True(Q1());
            });
        }

        /// <summary>
        /// An AND and an OR made a macro: the step is closed at once, so that a later edit is a
        /// step of its own, and Edit → Undo brings the AND and the OR back.
        /// </summary>
        [Fact]
        public void AMacroMadeFromASelectionIsUndoneInOneStep()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var layer = view.Document.ActiveLayer;
                var history = (Jalmenex.ExternalInterfaces.HistoryManager)view.Document.GetServiceOfType(typeof(Jalmenex.ExternalInterfaces.HistoryManager));
                await MakeMacroAsync(form, view, PlaceFromPalette(form, view, Properties.Resources.String10, 300, 100), PlaceFromPalette(form, view, Properties.Resources.String11, 300, 250));
                Assert.True(await MainWindow.Until(() => !history.StartedGroup));

                await Click(form, "menuUndo");
                Assert.Empty(layer.Nodes.OfType<ElementMacro>());
                Assert.Equal(2, layer.Nodes.OfType<ElementLogic>().Count());
            });
        }

        /// <summary>
        /// An AND and an OR made a macro: Update, which the menu of an out-of-date macro block
        /// offers, puts a new block in its place; one Edit → Undo brings the old block back, and
        /// the next the AND.
        /// </summary>
        [Fact]
        public void AnUpdatedMacroBlockIsUndoneInOneStep()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var layer = view.Document.ActiveLayer;
                var and = PlaceFromPalette(form, view, Properties.Resources.String10, 300, 100);
                var macro = await MakeMacroAsync(form, view, and, PlaceFromPalette(form, view, Properties.Resources.String11, 300, 250));

                new InfrastructureLayer.Details.ContextCommandFactory(form).CreateUpdateMacroCommand(macro, macro.UniqueIdMacro).PerformClick();
                Assert.True(await MainWindow.Until(() => layer.Nodes.OfType<ElementMacro>().SingleOrDefault() is { } updated && updated != macro));
                await Click(form, "menuUndo");
                Assert.Equal(new[] { macro }, layer.Nodes.OfType<ElementMacro>());
                await Click(form, "menuUndo");
                Assert.Contains(and, layer.Nodes.OfType<ElementLogic>());
                Assert.Empty(layer.Nodes.OfType<ElementMacro>());
            });
        }

        /// <summary>
        /// Selects the elements and makes the macro through the context menu of the first; the
        /// block that takes their place.
        /// </summary>
        internal static async Task<ElementMacro> MakeMacroAsync(Form1 form, DrawingView view, params Element[] elements)
        {
            view.Selection.SingleSelect(new NNodeList(elements.Cast<INNode>().ToArray()));
            var tool = view.Controller.Tools.OfType<MyContextMenuTool>().Single();
            EditContextMenuToolState.Instance.GetContextCommands(elements[0], tool, form)
                .Single(command => command.Properties.Text == Properties.Resources.MacroFromSelectionText).PerformClick();
            // The block's macro is loaded on the window's thread after the block is placed; the block is used once the
            // inputs and outputs of its macro know the block, as the compile reads them.
            Assert.True(await MainWindow.Until(() => view.Document.ActiveLayer.Nodes.OfType<ElementMacro>().Any(macro => macro.MacroDocument is Macro loaded
                && loaded.GetActiveLayerNodes().OfType<IMacroIO>().All(item => item.DocumentLayer != null))));
            return view.Document.ActiveLayer.Nodes.OfType<ElementMacro>().Single();
        }

        /// <summary>
        /// Clicks the menu item once the window has enabled it for the active tab.
        /// </summary>
        private static async Task Click(Form1 form, string menu)
        {
            var context = (NCommandContext)typeof(Form1).GetField(menu, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            Assert.True(await MainWindow.Until(context.GetEnabled));
            context.CreateCommand().PerformClick();
        }

        private sealed class FileDialogAnswer : IShowSaveFileDialog, IShowOpenFileDialog
        {
            private readonly string _fileName;

            public FileDialogAnswer(string fileName)
            {
                _fileName = fileName;
            }

            public string Show(string title, string filter, int filterIndex, IWin32Window owner) => _fileName;
        }
    }
}
