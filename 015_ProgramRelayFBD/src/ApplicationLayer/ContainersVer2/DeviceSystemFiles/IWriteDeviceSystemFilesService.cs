/*
 * Two asynchronous writes, each taking an IFirmwareView and answering with a WinForms
 * DialogResult.
 */
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSystemFiles;

public interface IWriteDeviceSystemFilesService
{
    Task<DialogResult> Write(IFirmwareView firmwareView);
    /// <summary>
    /// Has the same signature as Write, so any difference between the two comes only from the
    /// implementation.
    /// </summary>
    Task<DialogResult> WriteToDeadDevice(IFirmwareView firmwareView);
}
