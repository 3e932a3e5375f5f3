/*
 * Contract for a context-menu tool state: it supplies the commands for the element under the menu
 * and reacts when that menu closes.
 */
using System.Collections.Generic;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IContextMenuToolState
    {
        IEnumerable<NCommand> GetContextCommands(
            INElement el,
            MyContextMenuTool tool,
            IFormView mainForm);

        void HandleCloseContextMenu(INElement el, MyContextMenuTool tool);
    }
}
