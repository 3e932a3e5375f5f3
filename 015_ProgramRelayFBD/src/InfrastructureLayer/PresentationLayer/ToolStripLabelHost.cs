/*
 * Hosts an arbitrary control on a tool strip without adding behaviour.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer
{
    internal sealed class ToolStripLabelHost : ToolStripControlHost
    {
        public ToolStripLabelHost(Control c) : base(c)
        {
        }
    }
}
