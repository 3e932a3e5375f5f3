namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Window that shows the component library.
    /// </summary>
    public interface ILibraryView
    {
    }
}
