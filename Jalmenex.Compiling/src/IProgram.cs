namespace Jalmenex.Compiling
{
    /// <summary>
    /// A program that the analysis of a document makes and the elements build into.
    /// </summary>
    public interface IProgram
    {
    }
}
