/*
 * Asynchronously reads lines of device information. It also offers an image, an export-to-project
 * action and a flag for whether export is enabled.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IReadDeviceInformationService
    {
        bool IsExportEnabled { get; }

        void ExportToProject();

        Task<IEnumerable<string>> GetDeviceInformation();

        Image Image { get; }
    }
}
