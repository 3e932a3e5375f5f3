/*
 * Hosts an arbitrary control on a tool strip and tags it with the status-panel type given at
 * construction, exposed read-only.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer
{
    public sealed class ToolStripColorProgressBarHost : ToolStripControlHost
    {
        public TypeStatusPanel TypeStatusPanel { get; }

        public ToolStripColorProgressBarHost(Control c, TypeStatusPanel typeStatusPanel) : base(c)
        {
            TypeStatusPanel = typeStatusPanel;
        }
    }
}
