/*
 * Shows a variable-list context menu at the mouse position, taking its commands from a swappable
 * state object that starts as the edit state.
 */
namespace ProgramRelayFBD.ApplicationLayer;

using System.Collections.Generic;
using System.Linq;
using Nevron.UI.WinForm.Controls;

internal class VariableListContextMenuTool
{
    private IVariableListContextMenuToolState _state;

    public VariableListContextMenuTool()
    {
        _state = EditVariableListContextMenuToolState.Instance;
    }

    internal void ChangeState(IVariableListContextMenuToolState state)
    {
        _state = state;
    }

    internal void ShowContextMenu(BaseVariableInfo info, ISelectVariableService service)
    {
        // Materialized once so the same command instances are added, shown and then disposed; when
        // there are no commands, no menu appears.
        NCommand[] commands = _state.GetContextCommands(info, service).ToArray();
        var hasItems = commands.Any();
        if (!hasItems)
        {
            return;
        }

        using (var menu = new NContextMenu())
        {
            menu.Commands.AddRange(commands);
            menu.Show(System.Windows.Forms.Control.MousePosition);
        }

        foreach (NCommand command in commands)
        {
            command.Dispose();
        }
    }
}
