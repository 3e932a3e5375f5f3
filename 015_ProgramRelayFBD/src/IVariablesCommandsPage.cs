/*
 * Same two members as the catalog command page: commands and a status refresh.
 */
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
    public interface IVariablesCommandsPage
    {
        IEnumerable<NCommand> VariablesCommands { get; }
        void UpdateCommandsStatus(Managers.CommandCollection collection);

    }
}
