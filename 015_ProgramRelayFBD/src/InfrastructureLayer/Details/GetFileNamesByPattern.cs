using System.IO;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

internal sealed class GetFileNamesByPattern : IGetFileNamesByPattern
{
    public string[] GetFileNamesFromDirectory(string directory, string searchPattern)
    {
        return Directory.GetFiles(directory, searchPattern);
    }
}
