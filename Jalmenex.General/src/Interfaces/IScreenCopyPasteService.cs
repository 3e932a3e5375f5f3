namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Copies and pastes visualization screens.
    /// </summary>
    public interface IScreenCopyPasteService
    {
    }
}
