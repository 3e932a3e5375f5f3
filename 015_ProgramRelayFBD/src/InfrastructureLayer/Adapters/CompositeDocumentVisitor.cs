/*
 * Fans one document store model visit out to several visitors, calling them in the order they were
 * passed to the constructor.
 */
using System.Collections.Generic;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class CompositeDocumentVisitor : IDocumentStoreModelVisitor
    {
        private readonly IReadOnlyCollection<IDocumentStoreModelVisitor> _visitors;

        public CompositeDocumentVisitor(params IDocumentStoreModelVisitor[] visitors)
        {
            // The params array is kept as given, so constructing with no visitors makes Visit do
            // nothing.
            _visitors = visitors;
        }

        public void Visit(BaseDocumentStoreModel documentStoreModel)
        {
            foreach (var visitor in _visitors)
            {
                visitor.Visit(documentStoreModel);
            }
        }
    }
}
