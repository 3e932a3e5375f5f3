/*
 * Represents a code action that renames the given symbols. It only holds the sequence passed in
 * and performs no renaming itself.
 */
using Jalmenex.STLanguage.Domain.SyntaxTree.Symbols;
using System.Collections.Generic;

namespace Jalmenex.STLanguage.SourceModel.CodeActions
{
    public class RenameSymbolAction : ICodeAction
    {
        public RenameSymbolAction(IEnumerable<ISymbol> elementsToRename)
        {
            ElementsToRename = elementsToRename;
        }

        public IEnumerable<ISymbol> ElementsToRename { get; }
    }
}
