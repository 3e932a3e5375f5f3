/*
 * Contract letting a view add and remove groups of Nevron NCommand items on its panel.
 */
namespace ProgramRelayFBD
{
    using System.Collections.Generic;

    using Nevron.UI.WinForm.Controls;

    public interface IViewCommandActions
    {
        void AddPanelCommands(IEnumerable<NCommand> commands);
        void RemovePanelCommands(IEnumerable<NCommand> commands);
    }
}
