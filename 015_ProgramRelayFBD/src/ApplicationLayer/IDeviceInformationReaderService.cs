/*
 * Contract for services that read device information as text rows, expose a device image and may
 * support export.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
    internal interface IDeviceInformationReaderService
    {
        bool IsExportEnabled { get; }
        void ExportToProject();
        Task<IEnumerable<string>> GetDeviceInformation();
        Image Image { get; }
    }
}
