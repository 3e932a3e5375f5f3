namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Column header of a list that selects or clears all its rows.
    /// </summary>
    public interface ISelectionHeaderView
    {
    }
}
