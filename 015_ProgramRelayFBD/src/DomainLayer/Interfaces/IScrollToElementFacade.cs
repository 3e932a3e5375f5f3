/*
 * Scrolls the view so that the given element comes into sight.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IScrollToElementFacade
{
    void ScrollToElement(Element element);
}
