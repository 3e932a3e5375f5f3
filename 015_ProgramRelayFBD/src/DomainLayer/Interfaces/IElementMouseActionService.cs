/*
 * Prepares an element through InitializeElement, handles double-clicks on it within a view, and
 * handles raw mouse-down events.
 */
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IElementMouseActionService
{
    void InitializeElement(Element element);
    
    void HandleDoubleClick(Element element, INView drawingView);
    void HandleMouseDown(NMouseEventArgs args);
}
