/*
 * Lazily loads a DeviceTarget for every *.tag file under the Targets folder beside the
 * application, including subfolders. It yields nothing when that folder does not exist.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using System.Collections.Generic;
using System.IO;
using ProgramRelayFBD.DomainLayer;


namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class TargetFileRepository : ITargetFileRepository
    {
        public IEnumerable<IDeviceTarget> LoadAllTargets()
        {
            var targetFolder = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Targets");
            if (!Directory.Exists(targetFolder))
                yield break;
            //Поиск файлов с исходными данными для контейнера
            var filesTarget = Directory.GetFiles(targetFolder, "*.tag", SearchOption.AllDirectories);
            foreach (var filename in filesTarget)
            {
                // Each stream is closed once the consumer advances past the yielded target or
                // stops enumerating.
                using (var stream = File.OpenRead(Path.Combine(targetFolder, filename)))
                    yield return new DeviceTarget(Jalmenex.ProgrammableRelay.DeviceDescription.LoadDescription(stream));
            }
        }
    }
}
