using System.Collections.Generic;
using System.Linq;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// While the schemes are simulated the variables are not edited, so the panel shows no menu.
    /// </summary>
    public sealed class EmptyVariableListContextMenuToolState : IVariableListContextMenuToolState
    {
        public static EmptyVariableListContextMenuToolState Instance { get; } = new EmptyVariableListContextMenuToolState();

        private EmptyVariableListContextMenuToolState()
        {
        }

        public IEnumerable<NCommand> GetContextCommands(BaseVariableInfo info, ISelectVariableService service)
        {
            return Enumerable.Empty<NCommand>();
        }
    }
}
