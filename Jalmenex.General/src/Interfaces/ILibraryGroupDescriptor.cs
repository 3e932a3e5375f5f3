namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Group of components in a component library.
    /// </summary>
    public interface ILibraryGroupDescriptor
    {
    }
}
