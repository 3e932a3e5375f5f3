/*
 * Opens every zip file under a directory, at any depth, that is named for the current UI language.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

internal sealed class ReadDevicePacketFileService : IReadDevicePacketFileService
{

    public IEnumerable<Stream> ReadFromDirectory(string directory)
    {
        var lang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

        // For UI culture "en" the pattern is "*.en.zip". Select is lazy, so each file opens only
        // when enumerated, and the caller must dispose each stream.
        return Directory.GetFiles(directory, "*." + lang + ".zip", SearchOption.AllDirectories)
            .Select(File.OpenRead);
    }
}
