/*
 * Detaches every recorded toolbar command from the toolbar with the matching name on the main
 * view; a toolbar name the view lacks throws InvalidOperationException.
 */
using ProgramRelayFBD.ApplicationLayer.Simulation;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

sealed class RemoveToolbarButtonsService
{
    public void RemoveFromMainView(IToolbarCommandCollection toolbarCommands, IFormView mainView)
    {
        foreach (var (_, command, toolbarName) in toolbarCommands)
        {
            var toolbar = mainView.GetToolbarByName(toolbarName)
                          ?? throw new InvalidOperationException();
            
            toolbar.Commands.Remove(command);
        }
    }
}
