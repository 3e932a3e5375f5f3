/*
 * Builds the context menu commands for a variable, using a variable selection service.
 */
using Nevron.UI.WinForm.Controls;
using System.Collections.Generic;


namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IVariableListContextMenuToolState
    {
        IEnumerable<NCommand> GetContextCommands(BaseVariableInfo info, ISelectVariableService service);
    }
}
