namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// View that is told when it is shown and hidden.
    /// </summary>
    public interface IActivatedView
    {
        void OnActivatedView();

        void OnDeactivatedView();
    }
}
