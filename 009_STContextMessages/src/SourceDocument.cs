/*
 * A name and source text pair; the constructor takes the source code first, then the name.
 */
namespace STContext.Messages
{
    public class SourceDocument
    {
        public string Name { get; }

        public string SourceCode { get; }

        public SourceDocument(string sourceCode, string name)
        {
            SourceCode = sourceCode;
            Name = name;
        }
    }
}
