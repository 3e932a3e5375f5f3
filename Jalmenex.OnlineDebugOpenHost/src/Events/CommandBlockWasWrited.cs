using DomainTemplates;

namespace Jalmenex.OnlineDebugOpenHost.Events
{
    /// <summary>
    /// The relay took the whole command block.
    /// </summary>
    public sealed class CommandBlockWasWrited : DomainEvent
    {
    }
}
