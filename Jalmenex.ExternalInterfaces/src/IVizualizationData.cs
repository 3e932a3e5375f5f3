using System.Windows.Forms;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Data of a visualization that the host shows.
    /// </summary>
    public interface IVizualizationData
    {
        /// <summary>
        /// Control that holds the visualization, or null when it has none.
        /// </summary>
        Control GetContainer();
    }
}
