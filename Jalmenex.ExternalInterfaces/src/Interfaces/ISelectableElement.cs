namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Element whose properties are shown when it is selected.
    /// </summary>
    public interface ISelectableElement
    {
        /// <summary>
        /// Object that the property grid shows for the element.
        /// </summary>
        object GetSelectableElementProperty();
    }
}
