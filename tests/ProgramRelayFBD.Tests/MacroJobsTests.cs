using System;
using System.Linq;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Dom;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Macroes;
using Xunit;
using static ProgramRelayFBD.Tests.SchemeEditorJobsTests;

namespace ProgramRelayFBD.Tests
{
    public class MacroJobsTests
    {
        /// <summary>
        /// An AND and an OR selected on the scheme become a macro through the context menu: the
        /// scheme holds its block in their place and the macro tab offers it, from where it is
        /// placed again.
        /// </summary>
        [Fact]
        public void AMacroMadeFromTwoElementsIsPlacedAgain()
        {
            MainWindow.Run(job: async (kernel, form) =>
            {
                var view = await NewProjectAsync(kernel, form);
                var document = (DrawingDocument)view.Document;
                var and = PlaceFromPalette(form, view, Properties.Resources.String10, 300, 100);
                var or = PlaceFromPalette(form, view, Properties.Resources.String11, 300, 250);
                view.Selection.SingleSelect(new NNodeList(new INNode[] { and, or }));

                var tool = view.Controller.Tools.OfType<MyContextMenuTool>().Single();
                EditContextMenuToolState.Instance.GetContextCommands(and, tool, form)
                    .Single(command => command.Properties.Text == Properties.Resources.MacroFromSelectionText).PerformClick();
                await WaitForAsync(() => document.ActiveLayer.Nodes.OfType<ElementMacro>().Any());
                Assert.Empty(MainWindow.Messages);
                var macro = document.ActiveLayer.Nodes.OfType<ElementMacro>().Single();
                Assert.DoesNotContain(and, document.ActiveLayer.Nodes.OfType<Element>());
                var template = form.LibraryPresenter.GetMacroInstance(macro.UniqueIdMacro);
                Assert.Equal(new[] { "AND", "OR" }, template.ActiveLayer.Nodes.OfType<ElementLogic>().Select(item => item.Title).OrderBy(item => item));

                var placed = PlaceFromPalette(form, view, macro.Title, 500, 400);
                Assert.Equal(macro.UniqueIdMacro, Assert.IsType<ElementMacro>(placed).UniqueIdMacro);
                Assert.Equal(2, document.ActiveLayer.Nodes.OfType<ElementMacro>().Count());

                form.OnEditMacro(new[] { (ElementMacro)placed });
                await WaitForAsync(() => form.GetActiveView()?.Document is Macro);
                Assert.Equal(macro.UniqueIdMacro, ((Macro)form.GetActiveView().Document).UniqueId);
                Assert.Equal(2, ((Macro)form.GetActiveView().Document).ActiveLayer.Nodes.OfType<ElementLogic>().Count());
            });
        }
    }
}
