using System.Windows.Forms;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Metadata that can show its details.
    /// </summary>
    public interface IViewableMetaData
    {
        /// <summary>
        /// Control that shows the details, or null when there are none to show.
        /// </summary>
        Control CreateMetaDataView();
    }
}
