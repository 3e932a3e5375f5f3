/*
 * Exposes the form behind a window.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    public interface IWindow
    {
        Form Window { get; }
    }
}
