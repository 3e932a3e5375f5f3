using System.Collections.Generic;
using System.Linq;
using StParser;
using StParser.Types;

namespace Jalmenex.STLanguage.SyntaxTree
{
    /// <summary>
    /// Wraps a parser node with the type found for it by the expression type analysis. Statements
    /// and nodes not yet analysed keep the undefined type.
    /// </summary>
    public class SyntaxNode
    {
        public SyntaxNode(ISyntaxNode innerNode)
        {
            InnerNode = innerNode;
            // Sections the source leaves out are null in some parser nodes and get no wrapper.
            Children = innerNode.Children
                .Where(child => child != null)
                .Select(child => new SyntaxNode(child))
                .ToArray();
        }

        public ISyntaxNode InnerNode { get; }
        public IReadOnlyCollection<SyntaxNode> Children { get; }
        public StType Type { get; set; } = StType.Undefined;

        /// <summary>
        /// This node and all nodes below it, each parent before its children.
        /// </summary>
        public IEnumerable<SyntaxNode> DescendantsAndSelf()
        {
            return Children.SelectMany(child => child.DescendantsAndSelf()).Prepend(this);
        }
    }
}
