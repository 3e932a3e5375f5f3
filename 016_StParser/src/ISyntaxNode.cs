/*
 * Makes source elements walkable as a tree through their children.
 */
namespace StParser;

public interface ISyntaxNode : ICodeElement
{
    IEnumerable<ISyntaxNode> Children { get; }
}
