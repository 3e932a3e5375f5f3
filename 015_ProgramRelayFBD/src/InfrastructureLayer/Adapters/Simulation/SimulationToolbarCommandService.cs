/*
 * Adds and removes custom command buttons on a form's simulator toolbar. Each added button is
 * recorded in the toolbar command collection under its command id, together with its toolbar name,
 * and removal uses that record to find the button again. Clicking a button sends
 * ExecuteToolbarCommand with its id to the visualization context command processor.
 */
using System;
using System.Drawing;
using CommandProcessor;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using VisualizationContext.Messages.Commands;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;

internal sealed class SimulationToolbarCommandService : ISimulationToolbarCommandService
{
    private readonly ICommandProcessor _visualizationContextCommandProcessor;
    private readonly IToolbarCommandCollection _toolbarCommandCollection;

    public SimulationToolbarCommandService(ICommandProcessor visualizationContextCommandProcessor,
        IToolbarCommandCollection toolbarCommandCollection)
    {
        _visualizationContextCommandProcessor = visualizationContextCommandProcessor;
        _toolbarCommandCollection = toolbarCommandCollection;
    }

    public void AddToSimulationToolbar(Guid commandUId, string tooltipText, Image image, IFormView formView)
    {
        var toolbar = formView.GetToolbarByName("toolbarSimulator");
        // Without a toolbar named toolbarSimulator, nothing is created or recorded, so a later
        // removal for this id finds no entry.
        if (toolbar == null)
        {
            return;
        }

        var command = new NCommand(new NCommandProperties()
        {
            BeginGroup = true,
            TooltipText = tooltipText
        });
        
        command.Properties.ImageInfo.Image = image;
        // The click handler captures only the id, so the processor decides what the command does.
        command.Click += (_, _) =>
            _visualizationContextCommandProcessor.Handle(new ExecuteToolbarCommand(commandUId));

        var entry = new SimulationToolbarCommandEntry(commandUId,
            command, "toolbarSimulator");
        
        _toolbarCommandCollection.Add(entry);
        toolbar.Commands.Add(command);
    }

    public void RemoveFromSimulationToolbar(Guid commandUId, IFormView formView)
    {
        if (!_toolbarCommandCollection.TryRemove(commandUId, out var entry))
        {
            return;
        }

        // The entry is already gone from the collection at this point. If the toolbar is no longer
        // found, the button stays on the form.
        var toolbar = formView.GetToolbarByName(entry.ToolbarName);
        toolbar?.Commands.Remove(entry.Command);
    }
}
