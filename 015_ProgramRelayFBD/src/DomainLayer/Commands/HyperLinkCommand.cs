namespace ProgramRelayFBD.DomainLayer.Commands
{
    /// <summary>
    /// Command behind a hyperlink of a message; the chain of processors picks the one that handles
    /// its kind.
    /// </summary>
    public abstract class HyperLinkCommand
    {
    }
}
