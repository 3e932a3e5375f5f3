/*
 * A drawing view preset with a dot grid, shadows on, guidelines off, a floral white background and
 * a translucent blue fill for selected text. It exposes a CreatingDocument event stored in an
 * EventManager under a private key object and fires it at the end of construction.
 */
namespace ProgramRelayFBD
{
    using Managers;
    using MVP;
    using Nevron.Diagram.WinForm;
    using System;
    using System.Drawing;

    public class VisualizationView : NDrawingView
    {
        public VisualizationView()
        {
            Grid.CellSizeMode = AutoStepMode.AutoStep;
            Grid.GridStyle = GridStyle.Dot;

            GlobalVisibility.ShowShadows = true;
            GlobalVisibility.ShowGuidelines = false;

            WindowBackColor = Color.FloralWhite;

            InteractiveAppearance.SelectedTextFillStyle = new Nevron.GraphicsCore.NColorFillStyle(Color.FromArgb(180, Color.Blue));

            // Field initializers run before this body, so eventManager and CreatingDocumentKey
            // already exist here.
            eventManager.Fire(CreatingDocumentKey, this, EventArgs.Empty);
        }

        public event EventHandler CreatingDocument
        {
            add
            {
                eventManager.AddHandler(CreatingDocumentKey, value);
            }
            remove
            {
                eventManager.RemoveHandler(CreatingDocumentKey, value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The event manager is disposed only on an explicit dispose, not during
                // finalization.
                eventManager.Dispose();
            }
            base.Dispose(disposing);
        }

        private EventManager eventManager = new EventManager();
        /// <summary>
        /// Add, remove and fire all use this same key instance to find CreatingDocument handlers.
        /// </summary>
        private readonly object CreatingDocumentKey = new object();
    }
}
