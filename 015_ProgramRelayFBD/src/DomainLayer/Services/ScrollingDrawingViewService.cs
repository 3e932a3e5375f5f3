/*
 * Brings a diagram element into view: selects it in the property view, then uses the drawing's
 * search service, clearing earlier results before finding the element by its unique id.
 */
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Services
{
  internal sealed class ScrollingDrawingViewService : IScrollToElementFacade
  {
    private readonly IObjectPropertyView _objectPropertyView;

    public ScrollingDrawingViewService(IObjectPropertyView objectPropertyView)
    {
      _objectPropertyView = objectPropertyView;
    }

    public void ScrollToElement(Element element)
    {
      _objectPropertyView.SelectElement(element);
      var drawingService = (SearchService)element.Drawing.GetServiceOfType(typeof(SearchService));
      drawingService.ClearResults();
      drawingService.FindElementById(element.UniqueId);
    }
  }
}
