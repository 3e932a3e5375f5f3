namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Tree of the visualization items of a project.
    /// </summary>
    public interface IVisualizationTree
    {
    }
}
