namespace Jalmenex.STLanguage.Domain
{
    /// <summary>
    /// The source code of one file. A change of the code gives a new document.
    /// </summary>
    public class SourceDocument
    {
        public SourceDocument(string fileId, string code)
        {
            FileId = fileId;
            Code = code;
        }

        public string FileId { get; }
        public string Code { get; }

        public SourceDocument SetNewCode(string code)
        {
            return new SourceDocument(FileId, code);
        }
    }
}
