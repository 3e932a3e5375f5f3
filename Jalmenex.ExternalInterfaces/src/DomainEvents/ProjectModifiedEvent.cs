using DomainTemplates;

namespace Jalmenex.ExternalInterfaces.DomainEvents
{
    /// <summary>
    /// Raised when the project has changes to save.
    /// </summary>
    public sealed class ProjectModifiedEvent : DomainEvent
    {
    }
}
