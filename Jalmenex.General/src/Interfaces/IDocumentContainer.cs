namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// View that shows and edits one project document.
    /// </summary>
    public interface IDocumentContainer
    {
        IDocument Document { get; }
    }
}
