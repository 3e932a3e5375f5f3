/*
 * A drawing view that builds its own presenter, styles grid, visibility, background and selected
 * text, then raises its document-creation event. Handlers for that event sit in an event manager
 * under a private key and are cleared on dispose.
 */
using System;
using Nevron.Diagram.WinForm;
using MVP;
using System.Drawing;
using Nevron.GraphicsCore;

namespace Vizualization
{
    public class VisualizationView : NDrawingView, IVisualizationView
    {
        EventManager eventManager = new EventManager();

        public event EventHandler CreatingDocument
        {
            add	   { eventManager.AddHandler(CreatingDocumentKey, value); }
            remove { eventManager.RemoveHandler(CreatingDocumentKey, value); }
        }
        /// <summary>
        /// Per-instance key under which this event's handlers are stored in the event manager.
        /// </summary>
        readonly object CreatingDocumentKey = new object();

        public VisualizationView()
        {
            // Created first so the presenter's subscription exists before the event fires.
            new VisualizationPresenter(this);

            Grid.CellSizeMode = AutoStepMode.Fit;
            Grid.GridStyle = GridStyle.Hide;

            GlobalVisibility.ShowShadows = true;
            GlobalVisibility.ShowGuidelines = false;

            WindowBackColor = Color.FloralWhite;

            InteractiveAppearance.SelectedTextFillStyle = new NColorFillStyle(Color.FromArgb(180, Color.Blue));

            eventManager.Fire(CreatingDocumentKey, this, EventArgs.Empty);
        }      

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                eventManager.Clear();

            base.Dispose(disposing);
        }
    }
}
