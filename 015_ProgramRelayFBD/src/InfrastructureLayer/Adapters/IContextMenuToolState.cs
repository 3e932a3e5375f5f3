/*
 * A context-menu state that returns the commands to show for a diagram element. It builds them
 * with the supplied command factory, the tool and the main form.
 */
using System.Collections.Generic;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.InfrastructureLayer.Details;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public interface IContextMenuToolState
{
    IEnumerable<NCommand> GetContextCommands(
        INElement el,
        MyContextMenuTool tool,
        IFormView mainForm,
        IContextMenuCommandFactory contextMenuCommandFactory);

    /// <summary>
    /// Called when the context menu for the element closes, receiving the same element and tool.
    /// </summary>
    void HandleCloseContextMenu(INElement el, MyContextMenuTool tool);
}
