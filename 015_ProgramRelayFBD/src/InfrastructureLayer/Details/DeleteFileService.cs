/*
 * Passes a path to File.Delete, which does not fail when the file is already gone.
 */
using System.IO;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

internal class DeleteFileService : IDeleteFileService
{
    public void Delete(string fileName)
    {
        File.Delete(fileName);
    }
}
