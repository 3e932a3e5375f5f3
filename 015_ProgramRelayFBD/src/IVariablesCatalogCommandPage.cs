/*
 * Command page for the variables catalog: its commands and a status refresh from a command
 * collection.
 */
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
    public interface IVariablesCatalogCommandPage
    {
        IEnumerable<NCommand> VariablesCommands { get; }
        void UpdateCommandsStatus(Managers.CommandCollection collection);
    }
}
