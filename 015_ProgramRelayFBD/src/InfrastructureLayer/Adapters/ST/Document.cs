/*
 * Represents a document bound to a code element and a history service. Each instance gets a fresh
 * unique id when it is created, separate from the code element id.
 */
using System;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    public sealed class Document : IDocument
    {
        private readonly IHistoryService _historyService;

        public Guid UniqueId { get; } = Guid.NewGuid();

        public Guid CodeElementId { get; }

        public bool IsModified { get; set; }

        public string Title { get; }

        public Document(Guid codeElementId, IHistoryService historyService)
        {
            // A null history service is rejected here, so GetHistoryService never returns null.
            _historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
            CodeElementId = codeElementId;
        }

        public string GetTooltipDocument()
        {
            // Produces no tooltip text; every call throws NotSupportedException.
            throw new NotSupportedException();
        }

        public IHistoryService GetHistoryService()
        {
            return _historyService;
        }
    }
}
