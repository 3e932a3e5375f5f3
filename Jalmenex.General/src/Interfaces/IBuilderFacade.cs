namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Facade through which analysers and builders reach the project while it is built.
    /// </summary>
    public interface IBuilderFacade
    {
    }
}
