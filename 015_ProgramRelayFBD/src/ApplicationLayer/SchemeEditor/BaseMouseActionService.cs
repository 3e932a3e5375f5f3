/*
 * Base for mouse action services, with a shared helper that copies a diagram element style.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public abstract class BaseMouseActionService
    {
        protected BaseMouseActionService()
        {
        }

        protected static NStyle CloneElementStyle(NStyle source)
        {
            NStyle clone = (NStyle)source.Clone();
            // Only the copy gets a new interactivity style, and only when it has none, so callers
            // can set interactivity options on it without a null check.
            clone.InteractivityStyle ??= new NInteractivityStyle();
            return clone;
        }
    }
}
