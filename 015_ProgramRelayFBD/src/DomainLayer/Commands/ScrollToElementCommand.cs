namespace ProgramRelayFBD.DomainLayer.Commands
{
    /// <summary>
    /// Shows the element on the canvas of its document.
    /// </summary>
    public sealed class ScrollToElementCommand : HyperLinkCommand
    {
    }
}
