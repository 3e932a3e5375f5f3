/*
 * Adds a command with a tooltip and an image to a form's simulation toolbar under a Guid, and
 * removes it by that Guid.
 */
using System;
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;

public interface ISimulationToolbarCommandService
{
    public void AddToSimulationToolbar(Guid commandUId, string tooltipText, Image image, IFormView formView);

    public void RemoveFromSimulationToolbar(Guid commandUId, IFormView formView);
}
