using StParser.Types;

namespace Jalmenex.STLanguage.Domain
{
    /// <summary>
    /// A function that a program can call: its name and the type it returns.
    /// </summary>
    public interface IFunction
    {
        string Name { get; }
        IStType ReturnType { get; }
    }
}
