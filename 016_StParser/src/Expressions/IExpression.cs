/*
 * Marks expression nodes among syntax nodes; it adds no members.
 */
namespace StParser.Expressions
{
    public interface IExpression : ISyntaxNode
    {
    }
}
