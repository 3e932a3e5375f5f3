/*
 * Deletes every ShapeValue in the active layer in one batch while the event sink is paused, and
 * resumes the sink even when the delete fails.
 */
using Nevron.Diagram;
using Nevron.Filters;
using ProgramRelayFBD.DomainLayer.Simulation;
using Nevron.Diagram.Batches;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

internal sealed class RemoveValueShapesService
{
    public void RemoveAll(NDrawingDocument document)
    {
        var elementsToDelete = document.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(ShapeValue)));

        // An empty layer returns before the event sink is touched.
        if (elementsToDelete.Count == 0)
        {
            return;
        }

        var fill = new NBatchDelete(document, elementsToDelete);

        // Diagram events are paused for the batch delete, as for the insert of the value labels.
        var serviceStatus = document.EventSinkService.PauseEx();
        try
        {
            if (!fill.CanDelete(false) || !fill.Delete(false).Succeeded)
            {
                // The exception propagates only after the finally block has resumed events.
                throw new InvalidOperationException();
            }
        }
        finally
        {
            document.EventSinkService.ResumeEx(serviceStatus);
        }
    }
}
