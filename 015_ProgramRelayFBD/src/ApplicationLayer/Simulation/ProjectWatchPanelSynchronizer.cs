/*
 * Watch panel synchronizer for a project drawing document. It adds no handlers of its own and
 * relies entirely on the base synchronizer.
 */
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

internal sealed class ProjectWatchPanelSynchronizer : BaseWatchPanelSynchronizer
{
    public ProjectWatchPanelSynchronizer(DrawingDocument document, IWatchPanelPresenter watchPanelPresenter, DrawingSimulationService simulationService)
        : base(document, watchPanelPresenter, simulationService)
    {
    }
}
