/*
 * Removes each command in a toolbar command collection from the toolbar of the main view that
 * carries the entry's toolbar name.
 */
using System;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.Simulation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class RemoveToolbarButtonsService
    {
        public void RemoveFromMainView(IToolbarCommandCollection toolbarCommands, IFormView mainView)
        {
            foreach (var entry in toolbarCommands)
            {
                // A name the view cannot resolve throws InvalidOperationException, and commands
                // removed before that point stay removed.
                var toolbar = mainView.GetToolbarByName(entry.ToolbarName) ?? throw new InvalidOperationException();
                toolbar.Commands.Remove(entry.Command);
            }
        }
    }
}
