/*
 * Provides a sealed Nevron trackers manager whose geometry segments tracker creation passes
 * straight to the base implementation.
 */
using Nevron.Diagram.WinForm;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
    internal sealed class MyTrackerManager : NTrackersManager
    {
        #region Protected Methods

        protected override NGeometrySegmentsTracker CreateGeometrySegmentsTracker(NShape shape)
        {
            // Returns the base tracker for the shape unchanged, so segment tracking behaves
            // exactly as in NTrackersManager.
            return base.CreateGeometrySegmentsTracker(shape);
        }

        #endregion
    }
}
