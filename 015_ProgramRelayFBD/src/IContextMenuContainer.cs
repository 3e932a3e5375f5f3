/*
 * Lets an element supply its own context-menu commands for a drawing view, built through the
 * command factory it is given.
 */
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Factories;
using System.Collections.Generic;

namespace ProgramRelayFBD
{
    internal interface IContextMenuContainer
    {
        IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory);
    }
}
