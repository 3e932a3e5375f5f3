using System;
using System.Collections.Generic;
using System.Linq;
using StParser;

namespace Jalmenex.STLanguage.SyntaxTree
{
    public static class AnalizerHelper
    {
        /// <summary>
        /// Finds the wrapper of the given parser node among the nodes; throws when none wraps it.
        /// </summary>
        public static SyntaxNode SelectByInner(IEnumerable<SyntaxNode> nodes, ISyntaxNode inner)
        {
            return nodes.FirstOrDefault(node => ReferenceEquals(node.InnerNode, inner))
                   ?? throw new InvalidOperationException();
        }
    }
}
