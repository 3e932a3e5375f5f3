using System.IO;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

internal sealed class MoveFileService : IMoveFileService
{
    public void Move(string sourceFileName, string destinationFileName)
    {
        File.Move(sourceFileName, destinationFileName);
    }
}
