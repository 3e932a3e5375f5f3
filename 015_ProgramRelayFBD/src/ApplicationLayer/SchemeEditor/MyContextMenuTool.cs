/*
 * Shows a right-click menu whose commands come from a swappable state object. On right-click it
 * hit-tests the view for an Element and asks the current state for commands. It then shows either
 * the view's own default menu or, if the view builds none, a temporary menu made from those
 * commands. Afterwards the state is told the menu closed.
 */
#region Usings

using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.UI.WinForm.Controls;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class MyContextMenuTool : NContextMenuTool
    {
        private readonly IFormView _mainForm;
        private INElement _curElement;
        /// <summary>
        /// Starts in the edit state; ChangeState replaces it, so commands and close handling follow
        /// whichever state was set last.
        /// </summary>
        private IContextMenuToolState _currentState = EditContextMenuToolState.Instance;

        public MyContextMenuTool(IFormView mainForm)
        {
            _mainForm = mainForm;
        }

        protected override INElement DetermineContextMenuElement(INElement element)
        {
            return _curElement = base.DetermineContextMenuElement(element);
        }

        protected override void ShowContextMenu()
        {
            var hitElement = (INElement)View.LastActiveDocumentContentHit(Controller.MouseInfo.DevicePoint, -1, new NInstanceOfTypeFilter(typeof(Element)));
            var targetNElement = base.DetermineContextMenuElement(hitElement);

            try
            {
                var commands = _currentState.GetContextCommands(targetNElement, this, _mainForm).ToArray();
                // With no commands no menu of any kind appears, but the finally block still runs
                // HandleCloseContextMenu.
                if (commands.Length == 0)
                    return;

                // default context menu except for close commands is not null
                var menu = View.BuildContextMenu(DetermineContextMenuElement(hitElement));
                // The state's commands are shown directly only when the view builds no menu of its
                // own.
                if (menu != null)
                {
                    menu.Show(View, Control.MousePosition);
                    return;
                }

                // NOTE: because of strange problem with destroy context menu in own Nevron lib need to create new
                using (var newMenu = new NContextMenu())
                {
                    newMenu.Commands.AddRange(commands);
                    newMenu.Show(Cursor.Position);
                    // Commands are detached before the menu is disposed, then disposed one by one
                    // below.
                    newMenu.Commands.Clear();
                }
                foreach (var command in commands)
                    command.Dispose();
            }
            finally
            {
                // Runs on every path, including early returns and exceptions.
                _currentState.HandleCloseContextMenu(hitElement, this);
            }
        }

        internal void ChangeState(IContextMenuToolState newState)
            => _currentState = newState;
    }
}
