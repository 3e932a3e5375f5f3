/*
 * Singleton mouse handler for diagram elements in online debug mode. It gives each element the
 * default cursor and ignores double clicks and mouse presses, so elements cannot be edited while
 * debugging.
 */
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class OnlineDebugModeMouseActionService : BaseMouseActionService, IElementMouseActionService
    {
        public static IElementMouseActionService Instance { get; } = new OnlineDebugModeMouseActionService();

        private OnlineDebugModeMouseActionService() { }

        public void InitializeElement(Element element)
        {
            // The element gets a modified clone instead of having its current style edited in
            // place.
            var newStyle = CloneElementStyle(element.Style);
            newStyle.InteractivityStyle.Cursor.Type = Nevron.GraphicsCore.CursorType.Default;
            element.Style = newStyle;
        }

        public void HandleDoubleClick(Element element, INView drawingView)
        { }

        public void HandleMouseDown(Element element, NMouseEventArgs args, INView drawingView)
        { }
    }
}
