using System.Windows.Forms;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// What the host offers to the visualization module.
    /// </summary>
    public interface IHostContract
    {
        /// <summary>
        /// Opens the control as a document tab of the main window under the given title.
        /// </summary>
        void AddContainer(Control container, string title);

        void SetModifiedProject();
    }
}
