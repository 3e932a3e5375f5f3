/*
 * Collection of scheme drawing documents; only removal reports a bool result.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
    public interface ISchemeDocumentCollection
    {
        void AddDocumentToSchemeCollection(DrawingDocument document);
        void ClearSchemeDocumentCollection();
        bool RemoveDocumentFromSchemeCollection(DrawingDocument document);
    }
}
