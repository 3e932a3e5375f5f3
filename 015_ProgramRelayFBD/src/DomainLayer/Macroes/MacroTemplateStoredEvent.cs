using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Macroes
{
    /// <summary>
    /// Raised when the template of a macro has been stored in the document repository.
    /// </summary>
    public sealed class MacroTemplateStoredEvent : DomainEventAsync
    {
        public Guid MacroUId { get; }

        public MacroTemplateStoredEvent(Guid macroUniqueId)
        {
            MacroUId = macroUniqueId;
        }
    }
}
