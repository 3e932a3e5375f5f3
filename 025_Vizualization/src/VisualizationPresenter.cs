/*
 * Presenter bound to the view; its constructor subscribes to the view's document-creation event,
 * whose handler takes no action.
 */
using System;

namespace Vizualization
{
    class VisualizationPresenter : MVP.BasePresenter<IVisualizationView>
    {
        public VisualizationPresenter(IVisualizationView view) : base(view)
        {
            View.CreatingDocument += new EventHandler(View_CreatingDocument);
        }

        void View_CreatingDocument(object sender, EventArgs e)
        {

        }
    }
}
