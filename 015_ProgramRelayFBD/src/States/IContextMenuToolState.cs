/*
 * State of the context-menu tool. From the clicked element, the tool and the main presenter, it
 * supplies the menu commands, and it handles closing the menu for that element.
 */
using System.Collections.Generic;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.States
{
    /// <summary>
    /// Реализует состояние инструмента для контекстного меню 
    /// </summary>
    internal interface IContextMenuToolState
    {
        IEnumerable<NCommand> GetContextCommands(INElement el,
                                                 MyContextMenuTool tool,
                                                 FormPresenter mainPresenter);

        void HandleCloseContextMenu(INElement el, MyContextMenuTool tool);
    }
}
