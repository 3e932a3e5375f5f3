/*
 * A visitor that is applied to a document store model.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IDocumentStoreModelVisitor
    {
        void Visit(BaseDocumentStoreModel documentStoreModel);
    }
}
