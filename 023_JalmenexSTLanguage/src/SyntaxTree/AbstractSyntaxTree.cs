using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguage.SyntaxTree
{
    /// <summary>
    /// The analysed tree of one source file: one root node per top-level statement.
    /// </summary>
    public class AbstractSyntaxTree
    {
        public AbstractSyntaxTree(IEnumerable<SyntaxNode> rootNodes)
        {
            RootNodes = rootNodes.ToArray();
        }

        public IReadOnlyCollection<SyntaxNode> RootNodes { get; }
    }
}
