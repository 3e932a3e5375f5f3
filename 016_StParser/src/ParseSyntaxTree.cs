/*
 * Bundles a parse result: the top-level statements, any collected errors, and the source text they
 * refer to.
 */
using StParser.Statements;

namespace StParser;

public class ParseSyntaxTree
{
    public IReadOnlyCollection<IStatement> RootStatements { get; }
    public IReadOnlyCollection<ParseError> Errors { get; }
    public string SourceCode { get; }

    public ParseSyntaxTree(IEnumerable<IStatement> rootStatements, IEnumerable<ParseError> errors, string sourceCode)
    {
        // ToArray snapshots the sequences, so later changes to the inputs don't show here.
        RootStatements = rootStatements.ToArray();
        Errors = errors.ToArray();
        SourceCode = sourceCode;
    }
}
