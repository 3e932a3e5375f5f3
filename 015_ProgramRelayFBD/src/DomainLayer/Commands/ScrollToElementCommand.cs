using System;

namespace ProgramRelayFBD.DomainLayer.Commands
{
    /// <summary>
    /// Shows the element on the canvas of its document.
    /// </summary>
    public sealed class ScrollToElementCommand : HyperLinkCommand
    {
        public Element Element { get; }

        public ScrollToElementCommand(Element element)
        {
            Element = element ?? throw new ArgumentNullException(nameof(element));
        }
    }
}
