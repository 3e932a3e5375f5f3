/*
 * Shows the usages panel for a presenter inside the main view.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;

public interface IShowUsagesPanel
{
    public void Show(IUsagesPanelPresenter usagePanelPresenter, IFormView mainView);
}
