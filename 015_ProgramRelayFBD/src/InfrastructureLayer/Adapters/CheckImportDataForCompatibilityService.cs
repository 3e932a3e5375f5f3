/*
 * Rejects an import archive whose minimum required version is newer than the running application.
 */
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class CheckImportDataForCompatibilityService : ICheckImportDataForCompatibilityService
    {
        private readonly IMinRequiredVersionReader _minRequiredVersionReader;


        public CheckImportDataForCompatibilityService(
            IMinRequiredVersionReader minRequiredVersionReader) : base()
        {
            _minRequiredVersionReader = minRequiredVersionReader;
        }

        public async Task CheckVersion(Stream archive)
        {
            var minVersion = await _minRequiredVersionReader.ReadVersion(archive);
            // A null version skips the check. Otherwise, for example, "2.1" parses to 2.1, and if
            // the application is 2.0 then 2.1 > 2.0 throws ImportDataVersionException. Malformed
            // text makes Version.Parse throw.
            if (minVersion is not null && System.Version.Parse(minVersion) > NativeMethods.ApplicationVersion)
                throw new ImportDataVersionException(minVersion);
        }
    }
}
