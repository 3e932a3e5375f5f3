namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Facade through which analysers and builders reach the project while it is built.
    /// </summary>
    public interface IBuilderFacade
    {
        /// <summary>
        /// Sets the root object of the device display that the program is built with.
        /// </summary>
        void SetVisualRoot(IVisualObject visualObject);
    }
}
