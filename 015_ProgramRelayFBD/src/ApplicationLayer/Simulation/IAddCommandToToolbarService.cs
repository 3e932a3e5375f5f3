/*
 * Contract for placing an id-bound button on a form's simulation toolbar.
 */
namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public interface IAddCommandToToolbarService
{
    public void AddToSimulationToolbar(Guid commandUId, string tooltipText, Image image, IFormView formView);
}
