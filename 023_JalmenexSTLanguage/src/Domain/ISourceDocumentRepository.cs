namespace Jalmenex.STLanguage.Domain
{
    /// <summary>
    /// Keeps the source documents by file id; loading an unknown id gives null.
    /// </summary>
    public interface ISourceDocumentRepository
    {
        SourceDocument LoadByFileId(string fileId);
        void Store(SourceDocument document);
    }
}
