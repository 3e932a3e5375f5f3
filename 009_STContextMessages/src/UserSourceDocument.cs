/*
 * A source document paired with the Guid of its source file; both values are stored by reference.
 */
using System;

namespace STContext.Messages
{
    public class UserSourceDocument
    {
        public SourceDocument Document { get; }
        public Guid SourceFileId { get; }

        public UserSourceDocument(SourceDocument document, Guid sourceFileId)
        {
            Document = document;
            SourceFileId = sourceFileId;
        }
    }
}
