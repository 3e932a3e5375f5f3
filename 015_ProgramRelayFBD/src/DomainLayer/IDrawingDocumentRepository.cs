namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Keeps the store models of the project's document and of its macros, by document id.
    /// </summary>
    public interface IDrawingDocumentRepository
    {
    }
}
