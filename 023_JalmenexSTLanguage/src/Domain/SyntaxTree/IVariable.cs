using StParser.Types;

namespace Jalmenex.STLanguage.Domain.SyntaxTree
{
    /// <summary>
    /// A name the program can read or assign, with its declared type.
    /// </summary>
    public interface IVariable
    {
        string Name { get; }
        StType Type { get; }
    }
}
