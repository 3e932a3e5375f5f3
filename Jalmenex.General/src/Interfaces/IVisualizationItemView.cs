namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Editor view of one visualization item.
    /// </summary>
    public interface IVisualizationItemView : IDocumentContainer
    {
    }
}
