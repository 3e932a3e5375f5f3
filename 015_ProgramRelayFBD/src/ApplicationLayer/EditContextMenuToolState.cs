using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.InfrastructureLayer.Details;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// The menu of the scheme while it is edited: the commands of the element under the mouse and
    /// the macro made from the selection, or paste on an empty place, and remove on a selected line.
    /// </summary>
    public sealed class EditContextMenuToolState : IContextMenuToolState
    {
        public static EditContextMenuToolState Instance { get; } = new EditContextMenuToolState();

        private EditContextMenuToolState()
        {
        }

        public IEnumerable<NCommand> GetContextCommands(INElement el, MyContextMenuTool tool, IFormView mainForm)
        {
            var factory = new ContextCommandFactory(mainForm);
            var view = tool.View;
            if (!(el is Element element))
            {
                yield return factory.CreatePasteCommand();
                if (view.Selection.Contains(view.LastActiveDocumentContentHit(tool.Controller.MouseInfo.DevicePoint, -1, new NInstanceOfTypeFilter(typeof(Connector)))))
                    yield return factory.CreateDeleteCommand();
                yield break;
            }

            foreach (var command in element.GetContextMenuCommands(view, factory))
                yield return command;
            yield return factory.CreateMacroFromSelectionCommand(view.Selection.Nodes.Cast<INNode>(), view, mainForm);
        }

        public void HandleCloseContextMenu(INElement el, MyContextMenuTool tool)
        {
        }
    }
}
