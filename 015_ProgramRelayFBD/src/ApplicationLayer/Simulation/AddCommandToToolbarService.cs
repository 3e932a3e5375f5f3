/*
 * Builds a toolbar button that sends an ExecuteToolbarCommand carrying the given id to the
 * visualization command processor when clicked. It records the button in the shared toolbar
 * command collection and adds it to the form's "toolbarSimulator" toolbar. A form without that
 * toolbar gets no button and no entry.
 */
using CommandProcessor;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using VisualizationContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

sealed class AddCommandToToolbarService : IAddCommandToToolbarService
{
    private readonly ICommandProcessor _visualizationContextCommandProcessor;
    private readonly IToolbarCommandCollection _toolbarCommandCollection;

    public AddCommandToToolbarService(ICommandProcessor visualizationContextCommandProcessor, IToolbarCommandCollection toolbarCommandCollection)
    {
        _visualizationContextCommandProcessor = visualizationContextCommandProcessor;
        _toolbarCommandCollection = toolbarCommandCollection;
    }

    public void AddToSimulationToolbar(Guid commandUId, string tooltipText, Image image, IFormView formView)
    {
        var toolbar = formView.GetToolbarByName("toolbarSimulator");
        // Returning before anything is recorded keeps the collection limited to buttons that were
        // actually placed on a toolbar.
        if (toolbar == null)
        {
            return;   
        }
        
        var command = new NCommand(new NCommandProperties
        {
            BeginGroup = true,
            TooltipText = tooltipText
        });

        command.Properties.ImageInfo.Image = image;
        // The handler captures commandUId, so every click sends a new command with that same id.
        command.Click += (_, _) =>
        {
            _visualizationContextCommandProcessor.Handle(new ExecuteToolbarCommand(commandUId));
        };
        
        // Storing the toolbar name with the command lets a later removal look up the same toolbar
        // by name.
        _toolbarCommandCollection.Add(new SimulationToolbarCommandEntry(commandUId, command, "toolbarSimulator"));
        toolbar.Commands.Add(command);
    }
}
