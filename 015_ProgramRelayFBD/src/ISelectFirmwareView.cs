/*
 * View contract that exposes its device list as a WinForms ListView.
 */
namespace ProgramRelayFBD
{
    using System.Windows.Forms;

    public interface ISelectFirmwareView
    {
        ListView ListDevices { get; }
    }
}
