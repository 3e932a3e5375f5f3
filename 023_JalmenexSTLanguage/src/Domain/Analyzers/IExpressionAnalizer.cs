using System.Collections.Generic;
using Jalmenex.STLanguage.SyntaxTree;
using StParser;

namespace Jalmenex.STLanguage.Domain.Analyzers
{
    /// <summary>
    /// Checks one node of the tree against one rule of the language. Each node is given on its own;
    /// an analyzer looks at its children only as far as its rule needs.
    /// </summary>
    public interface IExpressionAnalizer
    {
        IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment);
    }
}
