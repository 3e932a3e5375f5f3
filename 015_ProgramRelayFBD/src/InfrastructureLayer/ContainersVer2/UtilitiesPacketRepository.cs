/*
 * Finds the utilities package archive that matches a version string and extracts it into a folder
 * named after the archive, inside the given path.
 */
using System;
using System.IO;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    public sealed class UtilitiesPacketRepository : IUtilitiesPacketRepository
    {
        public UtilitiesPacketRepository(IPackagePathProvider packagePathProvider)
        {
            _packagePathProvider = packagePathProvider ?? throw new ArgumentNullException(nameof(packagePathProvider));
        }

        public void Unpack(string utilsPacketVersion, string path)
        {
            // new Version throws for a string that is not a valid version, and that exception is
            // passed on unwrapped.
            var nearestLowerVersionNumbers = new Version(utilsPacketVersion);

            string archiveFileName = Path.Combine(_packagePathProvider.GetUtilsPackagesPath(),
                $"Utils_v{nearestLowerVersionNumbers.Major}.{nearestLowerVersionNumbers.Minor}.{Math.Max(nearestLowerVersionNumbers.Build, 0)}.zip");

            if (!File.Exists(archiveFileName))
            {
                throw new UtilPacketNotFoundException(archiveFileName);
            }

            try
            {
                // For example, the path "C:\out" produces the folder "C:\out\Utils_v2.1.0".
                Zipper.ExtractToDirectory(Path.Combine(path, Path.GetFileNameWithoutExtension(archiveFileName)),
                    archiveFileName);
            }
            catch (Exception exception)
            {
                throw new UtilPacketNotExtractedException(archiveFileName, exception);
            }
        }


        private readonly IPackagePathProvider _packagePathProvider;
    }
}
